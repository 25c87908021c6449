namespace VelraRia
{
	// SDK calls whose results come back through ResultDelegate.
	public enum Api
	{
		Social_Initialize,
		Sns_Login,
		Sns_Logout,
		Promotion_Show,
		Inapp_Description,
		Inapp_Restore,
		Inapp_Purchase,
	}
}
