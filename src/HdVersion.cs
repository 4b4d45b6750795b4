/*
 * Holds a three-part major.minor.micro version, parses it from dotted text, and compares versions
 * field by field for ordering and equality.
 */
using System;

public class HdVersion
{
    private int mMajor;
    private int mMinor;
    private int mMicro;

    public HdVersion()
    {
        mMajor = 0;
        mMinor = 0;
        mMicro = 0;
    }

    public HdVersion(int major, int minor, int micro)
    {
        mMajor = major;
        mMinor = minor;
        mMicro = micro;
    }

    ~HdVersion()
    {
    }

    public bool setFromString(string version)
    {
        String[] version_str = version.Split(new char[] { '.' });

        int count = version_str.Length;
        if (count != 3)
        {
            return false;
        }

        int[] version_int = new int[count];
        for (int i = 0; i < count; i++)
        {
            // Any part that is not an integer (for example "1.2.x") returns false before any field
            // changes, so the previous value is kept.
            if (!Int32.TryParse(version_str[i], out version_int[i]))
            {
                return false;
            }
        }

        mMajor = version_int[0];
        mMinor = version_int[1];
        mMicro = version_int[2];

        return true;
    }

    public override bool Equals(object obj)
    {
        HdVersion v = obj as HdVersion;

        if ((object)v == null)
        {
            return false;
        }

        // Equality goes through the same field comparison as the operators.
        return (compare(this, v) == 0);
    }

    public override int GetHashCode()
    {
        return unchecked((mMajor * 397 + mMinor) * 397 + mMicro);
    }

    public override String ToString()
    {
        return String.Format("{0}.{1}.{2}", mMajor, mMinor, mMicro);
    }

    public int major
    {
        get { return mMajor; }
    }

    public int minor
    {
        get { return mMinor; }
    }

    public int micro
    {
        get { return mMicro; }
    }

    /// <summary>
    /// Fields are compared numerically, from most to least significant. Example: 1.10.0 is greater
    /// than 1.9.5 because minor 10 is greater than 9.
    /// </summary>
    static private int compare(HdVersion left, HdVersion right)
    {
        if (left.major < right.major)
        {
            return -1;
        }

        if (left.major > right.major)
        {
            return 1;
        }

        if (left.minor < right.minor)
        {
            return -1;
        }

        if (left.minor > right.minor)
        {
            return 1;
        }
		
		if (left.micro < right.micro)
        {
            return -1;
        }

        if (left.micro > right.micro)
        {
            return 1;
        }

        return 0;
    }

    static public bool operator <(HdVersion left, HdVersion right)
    {
        return compare(left, right) < 0;
    }

    static public bool operator <=(HdVersion left, HdVersion right)
    {
        return compare(left, right) <= 0;
    }

    static public bool operator >(HdVersion left, HdVersion right)
    {
        return compare(left, right) > 0;
    }

    static public bool operator >=(HdVersion left, HdVersion right)
    {
        return compare(left, right) >= 0;
    }

    static public bool operator ==(HdVersion left, HdVersion right)
    {
        return compare(left, right) == 0;
    }

    static public bool operator !=(HdVersion left, HdVersion right)
    {
        return compare(left, right) != 0;
    }
}
