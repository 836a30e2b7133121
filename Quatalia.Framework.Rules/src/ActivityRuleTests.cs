/*
 * An NUnit fixture containing no test cases; its per-test setup and teardown hooks do nothing.
 */
using NUnit.Framework;
using System;
using System.Collections;

namespace Quatalia.Framework.Rules
{
	/// <summary>
	/// ActivityRule Tests
	/// </summary>
	[TestFixture]
	public class ActivityRuleTests
	{
		[SetUp] public void SetUpTest() {}
		[TearDown] public void TearDownTest() {}
	}
}
