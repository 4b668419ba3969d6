/*
 * Assertion helpers that throw a plain Exception with a fixed message when a check fails. Each
 * check takes a delegate and evaluates it once.
 */
using System;

namespace Solrotix
{
	public class Assert
	{
		static void Throw(string msg)
		{
			throw new Exception(msg);
		}

		/// <summary>
		/// The delegate runs once and its result alone decides; any exception it throws passes
		/// through unchanged.
		/// </summary>
		public static void IsTrue(Func<bool> expr)
		{
			var result = expr();
			if (!result)
			{
				Throw("Assertion failed.\n");
			}
		}

		public static void IsFalse(Func<bool> expr)
		{
			var result = expr();
			if (result)
			{
				Throw("Assertion failed.\n");
			}
		}

		public static void IsNull(Func<object> expr)
		{
			var result = expr();
			if (null != result)
			{
				Throw("Assertion failed.\n");
			}
		}

		public static void IsNotNull(Func<object> expr)
		{
			var result = expr();
			if (null == result)
			{
				Throw("Assertion failed.\n");
			}
		}

		/// <summary>
		/// These helpers throw unconditionally and are meant for paths that must not run.
		/// </summary>
		public static void InvalidArgument()
		{
			Throw("Assertion failed: Invalid argument.\n");
		}

		public static void InvalidOperation()
		{
			Throw("Assertion failed: Invalid operation.\n");
		}

		public static void FunctionFailed()
		{
			Throw("Assertion failed: Function failed.\n");
		}
		public static void NotReached()
		{
			Throw("Assertion failed: Not reached.\n");
		}
		public static void NotImplemented()
		{
			Throw("Assertion failed: failed: Not implemented.\n");
		}
	}
}
