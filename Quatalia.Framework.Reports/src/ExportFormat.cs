namespace Quatalia.Framework.Reports {
    /// <summary>
    /// Values start at 1, so the default value 0 is not a defined format.
    /// </summary>
    public enum ExportFormat {
		PDF = 1,
		Word = 2, 
		Excel = 3,
		// The names the ComponentOne provider uses for the Word and Excel exports.
		RTF = Word,
		XLS = Excel
	}
}
