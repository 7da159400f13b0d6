/*
 * Integers and floats are held in memory XOR-ed with a random mask per value, together with a
 * check word, so a change to the stored value is noticed when it is read. Reading a pint
 * recomputes the check and sets PintHelper.WasHacked on a mismatch. pfloat keeps a float's bit
 * pattern inside a pint. Saving writes the mask, masked value and check as colon-joined hex. Parse
 * accepts that form or a plain JSON number, and logs the member path pushed by the caller when the
 * form is invalid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Boomlagoon.JSON;
using UnityEngine;

public struct pint
{
    private int mask;
    private int masked;
    private int check;

    public pint(int value)
    {
        mask = PintHelper.NewMask();
        masked = value ^ mask;
        check = PintHelper.Check(masked, mask);
    }

    public static implicit operator pint(int value)
    {
        return new pint(value);
    }

    public static implicit operator int(pint value)
    {
        if (PintHelper.Check(value.masked, value.mask) != value.check)
        {
            PintHelper.WasHacked = true;
        }
        return value.masked ^ value.mask;
    }

    public string EncryptForSave()
    {
        return string.Join(":", mask.ToString("x"), masked.ToString("x"), check.ToString("x"));
    }

    public static pint Parse(JsonValue value)
    {
        if (value == null || value.Str == null)
        {
            // Null and plain numbers skip the check: null gives 0, and a number is cast to int,
            // truncating toward zero.
            return value == null ? 0 : (int)value.Number;
        }
        string[] parts = value.Str.Split(':');
        int mask, masked, check;
        // All three hex parts must parse and the check must match; anything else falls through to
        // 0.
        if (parts.Length == 3 && Hex(parts[0], out mask) && Hex(parts[1], out masked) && Hex(parts[2], out check)
            && PintHelper.Check(masked, mask) == check)
        {
            return masked ^ mask;
        }
        PintHelper.WasHacked = true;
        Debug.LogError("Hacked value of " + PintHelper.MemberPath());
        return 0;
    }

    private static bool Hex(string text, out int value)
    {
        return int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }
}

public struct pfloat
{
    private pint bits;

    public static implicit operator pfloat(float value)
    {
        // The bits are copied unchanged, so a value such as 1.5f survives the round trip exactly.
        return new pfloat { bits = BitConverter.SingleToInt32Bits(value) };
    }

    public static implicit operator float(pfloat value)
    {
        return BitConverter.Int32BitsToSingle(value.bits);
    }
}

public static class PintHelper
{
    public static bool WasHacked;
    private static bool reported;
    private static readonly List<string> memberNames = new List<string>();
    private static readonly System.Random random = new System.Random();

    public static void PushMemberName(string name)
    {
        memberNames.Add(name);
    }

    public static void PopMemberName()
    {
        // Must pair with PushMemberName; popping an empty list throws.
        memberNames.RemoveAt(memberNames.Count - 1);
    }

    public static void CheckHacking()
    {
        if (WasHacked && !reported)
        {
            // Logs the first detection only.
            reported = true;
            Debug.LogError("Tampering with protected values detected");
        }
    }

    internal static string MemberPath()
    {
        return string.Join(".", memberNames);
    }

    internal static int NewMask()
    {
        // The upper bound is exclusive, so int.MaxValue is never used as a mask.
        return random.Next(int.MinValue, int.MaxValue);
    }

    internal static int Check(int masked, int mask)
    {
        // Multiplication binds tighter than XOR, giving (masked * 5) ^ mask, which wraps on
        // overflow in an unchecked context.
        return masked * 5 ^ mask;
    }
}
