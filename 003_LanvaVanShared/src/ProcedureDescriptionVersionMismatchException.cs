/*
 * Exception that Load throws when a procedure file's stored VersionModified is newer than the
 * running assembly's version.
 */
using System;

namespace LanvaVan.Shared
{
	[Serializable]
	public class ProcedureDescriptionVersionMismatchException : Exception
	{
		public ProcedureDescriptionVersionMismatchException() : base()
		{

		}

		public Version ProcedureDescriptionVersion { get; set; }
	}
}
