namespace VelraRia
{
	// Callback the SDK calls with the result of each Api call.
	public delegate void ResultDelegate( Api api, Parameter arg, Error error );
}
