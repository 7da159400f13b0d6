/*
 * Spends and grants lives or rubies on the shared progress; every type other than LIVES counts as
 * rubies.
 */
using UnityEngine;

public static class Wealth
{
    public static bool Consume(WealthType type, int amount, TransactionType transaction)
    {
        // Spending needs the full amount: with 5 lives, amount 5 succeeds and leaves 0, while
        // amount 6 fails and changes nothing.
        if ((type == WealthType.LIVES ? The.progress.lives : The.progress.rubies) < amount)
        {
            return false;
        }
        Add(type, -amount, transaction);
        return true;
    }

    public static void Add(WealthType type, int amount, TransactionType transaction)
    {
        if (type == WealthType.LIVES)
        {
            The.progress.lives += amount;
        }
        else
        {
            The.progress.rubies += amount;
        }
        Debug.Log(transaction + ": " + type + " " + amount);
    }

    public static bool IsPremiumAccount()
    {
        return Integration.IsPremiumAccount();
    }
}
