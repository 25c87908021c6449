namespace VelraRia
{
	public class Error
	{
		/// <summary>
		/// Every code except Success is negative. RequestInappPurchase treats OperationPending as
		/// an accepted purchase. ResultDelegate ignores CancelOperation and NotSupported.
		/// </summary>
		public enum Code
		{
			Success						= 0,
			Fail						= -1,
			InvalidArg					= -2,
			FailOperation				= -3,
			CancelOperation				= -4,
			FailInitialization			= -5,
			NotSupported				= -6,
			OperationPending			= -29,
			NeedLogin					= -200,
			NeedGeustLogin				= -202,
			InvalidJsonFormat			= -4000,
			FailConvertToJsonFormat		= -4001,
			FailCanMakePayments			= -5000,
			Broken						= -8001,
			MemoryExceed				= -8002,
			Unknown						= -1444445,
		}

		public Code		code;
		public string	message;

		public Error( Code code, string message )
		{
			this.code = code;
			this.message = message;
		}
	}
}
