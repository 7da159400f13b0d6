// Stand-in for the sign-in, friends and payment platform: it never signs in and answers every purchase as unpaid.
using System;

public static class Integration
{
    public static bool premiumAccount;

    public static void Init()
    {
    }

    public static bool IsPremiumAccount()
    {
        return premiumAccount;
    }
}

public static class IntegrationCallbacks
{
    public static Action OnProgressReady;
    public static Action<string> OnLoginFailed;
    public static Action<string> OnConnectionFailed;
    public static Action OnLoadFromBackup;
    public static Action OnFriendsReceived;
    public static Action OnPaymentSystemInit;
}
