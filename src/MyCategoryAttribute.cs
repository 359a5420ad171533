/*
 * Property category that also carries a display unit and a Flag. Equals matches when this category
 * contains the other category as a substring, so "Signal Level" equals a plain "Level" category.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class MyCategoryAttribute: CategoryAttribute
{
    public enum Flag
    {
        None = 0,
        HiPrio = 0x1,
        Hide = 0x2,
        ShowHex = 0x3
    }
    public string unit;
    public Flag flag;
    public MyCategoryAttribute(string cat, string un) : base(cat)
    {
        unit = un;
    }
    public MyCategoryAttribute(string cat, Flag f) : base(cat)
    {
        unit = null;
        flag = f;
    }
    public MyCategoryAttribute(string cat) : base(cat)
    {
        unit = null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        // Objects that are not a CategoryAttribute yield null here and fail the null
        // check.
        CategoryAttribute b = obj as CategoryAttribute;

        if (b == null)
        {
            return false;
        }
        string a = this.Category;
        // string.IndexOf(string) compares using the current culture, and an empty Category in the
        // other attribute always matches.
        return a.IndexOf(b.Category) < 0 ? false : true;
    }

};
