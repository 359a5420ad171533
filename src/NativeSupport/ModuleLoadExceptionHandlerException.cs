/*
 * A module load exception that carries a second, nested exception besides the primary inner one.
 * ToString lays both out between start and end markers, and serialization stores the nested one
 * under "NestedException" so the protected constructor can read it back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace NativeSupport
{
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private Exception _NestedException;

		public Exception NestedException
		{
			get
			{
				return _NestedException;
			}
			set
			{
				_NestedException = value;
			}
		}

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}

		public override string ToString()
		{
			// A null message, inner exception or nested exception becomes an empty string, so the
			// format always gets four arguments and yields empty sections rather than failing.
			object[] args = new object[4];
			args[0] = GetType();
			args[1] = ((Message != null) ? Message : string.Empty);
			object innerString;
			if (InnerException != null)
			{
				innerString = InnerException.ToString();
			}
			else
			{
				innerString = string.Empty;
			}
			args[2] = innerString;
			object nestedString;
			if (NestedException != null)
			{
				nestedString = NestedException.ToString();
			}
			else
			{
				nestedString = string.Empty;
			}
			args[3] = nestedString;
			return string.Format(formatString, args);
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written first, so the inherited message and inner exception are kept
			// alongside the added field.
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}
}
