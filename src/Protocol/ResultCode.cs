namespace Protocol
{
    // db_popupString rows of the login results; numbers chosen here, next to InGameString's 1000-1003.
    public enum ResultCode
    {
        IDDOES_NOT_EXIST = 1010,
        IDDUPLICATED = 1011,
        PLATFORM_ALREADY_EXIST = 1012,
    }
}
