/*
 * Defines an exception derived from DaliException that reports the trial edition cannot run on
 * this computer, offering a default message, a caller-supplied message, and serialization support.
 */
using System;
using System.Runtime.Serialization;

namespace Lornerel.Dali
{
	[Serializable]
	public class TrialEditionLimitException : DaliException
	{
		#region Constructors
		/// <summary>
		/// Uses one fixed message covering both cases the exception stands for: the trial is not
		/// installed here, or its period has expired.
		/// </summary>
		public TrialEditionLimitException() : base("This Trial Edition of Dali has expired or has not been installedon this computer. Unlike the Professional Edition, the Trial Edition must be installed on each computer you plan to run it on. You will get this error if you have not installed Dali Trial Edition on this computer.  If you have installed Dali Trial Edition and you receive this error then your trial period has expired. To continue using Dali you will need to purchase Dali Professional Edition. You can purchase this from Lornerel Technologies at http://www.vendor-site.example.")
		{}
		public TrialEditionLimitException(string message) : base(message)
		{}
		/// <summary>
		/// Restores the exception from serialized data, which the Serializable attribute relies on
		/// when deserializing.
		/// </summary>
		protected TrialEditionLimitException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
		#endregion
	}
}
