/*
 * NUnit fixture with one test method whose body runs no code.
 */
using NUnit.Framework;

namespace Quatalia.Framework.Rules
{
	[TestFixture]
	public class RuleParserTests
	{
		[Test] 
		public void TestShouldLoadFromFile()
		{			
		}        
	}
}
