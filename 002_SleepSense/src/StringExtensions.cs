/*
 * String helpers for lists kept as one string of items joined by a separator from the string
 * table. Membership is tested by wrapping both the list and the item in separators, so only whole
 * items match; adding and removing build on that test. A regex split that strips surrounding
 * quotes and a digit check complete the set.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

public static class StringExtensions
{
    public static string[] SplitAndUnquote(this string text)
    {
        // The pattern comes from the string table; each part is then checked for surrounding quote
        // text.
        string[] parts = Regex.Split(text, StringTable.Get(746939955));
        for (int i = 0; i < parts.Length; i++)
        {
            // Only parts longer than one character that start and end with the quote lose their
            // first and last character.
            if (parts[i].Length > 1 && parts[i].StartsWith(StringTable.Get(746934997)) && parts[i].EndsWith(StringTable.Get(746934997)))
            {
                parts[i] = parts[i].Substring(1, parts[i].Length - 2);
            }
        }
        return parts;
    }

    public static string AppendListItem(this string list, object item)
    {
        // Skips items that are already present.
        return list.AppendListItem(item, true);
    }

    public static string AppendListItem(this string list, object item, bool unique)
    {
        string result = string.Empty;
        if (list == null)
        {
            result = string.Empty;
        }
        else
        {
            result = list.ToString();
        }
        // A null list holds no item, so appending 5 to null gives just "5".
        if (unique && list.ContainsListItem(item))
        {
            return result;
        }
        // The separator goes in only between items, never before the first.
        if (result.Length == 0)
        {
            result += item.ToString();
        }
        else
        {
            result = result + StringTable.Get(746935706) + item.ToString();
        }
        return result;
    }

    public static string RemoveListItem(this string list, object item)
    {
        return list.RemoveListItemOrDefault(item, string.Empty);
    }

    /// <summary>
    /// A null list gives an empty result, which then turns into the default value.
    /// </summary>
    public static string RemoveListItemOrDefault(this string list, object item, object defaultValue)
    {
        string result = string.Empty;
        if (list != null)
        {
            result = list;
        }
        if (list.ContainsListItem(item))
        {
            // With separator S, removing b from aSbSc wraps it as SaSbScS, replaces SbS with S to
            // get SaScS, and trimming below leaves aSc.
            result = (StringTable.Get(746935706) + list + StringTable.Get(746935706)).Replace(string.Concat(new object[]
				{
					StringTable.Get(746935706),
					item,
					StringTable.Get(746935706)
				}), StringTable.Get(746935706));
            // The added separators come off again.
            if (result.IndexOf(StringTable.Get(746935706)) == 0)
            {
                result = result.Substring(StringTable.Get(746935706).Length);
            }
            if (result.EndsWith(StringTable.Get(746935706)))
            {
                result = result.Substring(0, result.Length - StringTable.Get(746935706).Length);
            }
            // Any remaining occurrence of this other table text is replaced by one separator.
            result = result.Replace(StringTable.Get(746939912), StringTable.Get(746935706));
        }
        // An empty or blank result becomes the default's text, or null when no default is given.
        if (result.Trim().Length == 0)
        {
            if (defaultValue == null)
            {
                result = null;
            }
            else
            {
                result = defaultValue.ToString();
            }
        }
        return result;
    }

    /// <summary>
    /// string.Concat turns a null item into empty text. Both sides are wrapped, so a is not found
    /// in abSc, but b is found in aSbSc.
    /// </summary>
    public static bool ContainsListItem(this string list, object item)
    {
        if (list != null)
        {
            string wrapped = StringTable.Get(746935706) + list + StringTable.Get(746935706);
            if (wrapped.Contains(string.Concat(new object[]
				{
					StringTable.Get(746935706),
					item,
					StringTable.Get(746935706)
				})))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same whole-item test, using a different separator text from the table.
    /// </summary>
    public static bool ContainsSeparatedItem(this string list, object item)
    {
        if (list != null)
        {
            string wrapped = StringTable.Get(746939907) + list + StringTable.Get(746939907);
            if (wrapped.Contains(string.Concat(new object[]
				{
					StringTable.Get(746939907),
					item,
					StringTable.Get(746939907)
				})))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// char.IsNumber accepts any Unicode number character, not only 0–9, and an empty string
    /// returns true.
    /// </summary>
    public static bool IsAllDigits(this string text)
    {
        return text.All(char.IsNumber);
    }
}
