/*
 * Stub ISupplemental for tool framework tests: both hooks ignore their calls.
 */
using System.Collections;

using Quatalia.Framework.ToolFramework;


namespace Quatalia.Framework.Domain.ToolFramework.Tests {
	internal class TestSupplemental : ISupplemental {
		public void PreProcess() {}
		public void PostProcess( ICollection taskList ) {}		
	}
}
