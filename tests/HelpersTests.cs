using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace fub.Tests
{
	public class HelpersTests
	{
		[Fact]
		public void XPath_predicates_evaluate_and_tag_names_give_no_value()
		{
			Assert.Equal("true", Evaluator.EvalToString("startswith('abc', 'ab') && stringlength(normalizespace(' a  b ')) == 3"));
			Assert.Equal("2", Evaluator.EvalToString("3-1"));
			Assert.Null(Evaluator.EvalToString("div"));
		}
	}
}
