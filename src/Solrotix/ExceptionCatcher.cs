/*
 * Runs a delegate or expression once, inside the constructor, and catches any exception it throws.
 * A caught exception sets a flag, which ToBool returns, and keeps its stack trace. The generic
 * variant also keeps the expression's result.
 */
using System;
using System.Linq.Expressions;
namespace Solrotix {
	public class ExceptionCatcher
	{
		public ExceptionCatcher(Func expr)
		{
			stackTrace = string.Empty;
			try
			{
				expr();
			}
			catch (Exception e)
			{
				this.stackTrace = e.StackTrace;
				m_caught = true;
			}
		}
		public bool ToBool() {
			return m_caught;
		}
		
		
		// private fields
		private bool m_caught;
		
		public string stackTrace { get; private set; }
		public delegate void Func();
	}

	public class ExceptionCatcher<ResultType>
	{
		public ExceptionCatcher(Expression<Func<ResultType>> expr)
		{
			stackTrace = string.Empty;

			try
			{
				// The expression is compiled again on every construction. If it throws, result
				// keeps its default value and stackTrace also holds the message.
				result = expr.Compile().Invoke();
			}
			catch (Exception e)
			{
				this.stackTrace = "Message=" + e.Message + "\n" + e.StackTrace;
				m_caught = true;
			}
		}

		public bool ToBool()
		{
			return m_caught;
		}


		// private fields
		private bool m_caught;

		public ResultType result { get; private set; }
		public string stackTrace { get; private set; }
	}
}
