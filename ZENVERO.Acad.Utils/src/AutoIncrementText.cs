/*
 * Generates the next label in a numbered series, continuing past labels that already exist as
 * MText on the ZONING layer of model space. The constructor splits the given name into a prefix
 * and its trailing run of digits or uppercase letters. It then scans model space and keeps the
 * highest run found for each prefix. GetNextText advances the stored run for the name's prefix and
 * writes the new run back, so repeated calls on one instance give consecutive labels without
 * rescanning the drawing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace ZENVERO.Acad.Utils;

public class AutoIncrementText
{
    /// <summary>
    /// Prefix the series is keyed by: the name with its trailing run removed, or the whole name
    /// plus a space when it has no run, e.g. "Zone 12" and "Zone" both give "Zone ".
    /// </summary>
    private readonly string _name;
    /// <summary>
    /// Highest run seen per prefix; keys compare ordinally and case-sensitively, so "Zone " and
    /// "ZONE " are separate series.
    /// </summary>
    private readonly Dictionary<string, string> PreviousEntries;

    public AutoIncrementText(Database database, Transaction transaction, string name)
    {
        _name = name;
        PreviousEntries = new Dictionary<string, string>();

        if (GetTextToIncrement(_name) != null)
            _name = _name.Remove(_name.LastIndexOf(GetTextToIncrement(_name),
                StringComparison.Ordinal));
        else
            _name += " ";

        var entities = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database),
            OpenMode.ForRead);
        foreach (var entity in entities)
        {
            var text = transaction.GetObject(entity, OpenMode.ForRead, false) as MText;
            // Only non-blank MText on a layer named exactly "ZONING" counts; other entity types
            // cast to null and are skipped.
            if (text != null && !string.IsNullOrEmpty(text.Contents) && !string.IsNullOrWhiteSpace(text.Contents) &&
                text.Layer == "ZONING")
            {
                var subPart = GetTextToIncrement(text.Contents);
                if (subPart != null)
                {
                    // The prefix keeps everything before the run, including the separating space,
                    // so it matches the key built from the name.
                    var subEndName = text.Contents.Remove(text.Contents.LastIndexOf(subPart, StringComparison.Ordinal));
                    if (subEndName.Trim() == "") continue;

                    // When several texts share a prefix, the higher run wins, e.g. "Zone 3" then
                    // "Zone 12" leaves "12".
                    if (PreviousEntries.ContainsKey(subEndName))
                    {
                        if (IsHigherValue(subPart, PreviousEntries[subEndName]))
                            PreviousEntries[subEndName] = subPart;
                    }
                    else
                    {
                        PreviousEntries[subEndName] = subPart;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Numbers compare by value; letter runs compare by length first and then from the first
    /// character, as IncrementKey counts them, so "AA" beats "Z" and "BA" beats "AZ". A number
    /// against letters is never higher.
    /// </summary>
    private bool IsHigherValue(string toIncrement, string previousEntry)
    {
        var ok = int.TryParse(toIncrement, out var currentResult);
        var ok2 = int.TryParse(previousEntry, out var prewResult);
        if (ok && ok2) return currentResult > prewResult;

        if (!ok && !ok2)
        {
            if (toIncrement.Length > previousEntry.Length) return true;

            if (toIncrement.Length < previousEntry.Length) return false;

            for (var i = 0; i < toIncrement.Length; i++)
                if (toIncrement[i] != previousEntry[i])
                    return toIncrement[i] > previousEntry[i];
        }

        return false;
    }

    /// <summary>
    /// Returns the trailing run of digits, or else of uppercase letters, of the trimmed text, e.g.
    /// "Lot AB" gives "AB". A result is returned only when a non-matching character stops the scan,
    /// so text that is all run, such as "12", gives null, as does text ending in any other
    /// character.
    /// </summary>
    private string GetTextToIncrement(string text)
    {
        var result = "";
        var trimmedtext = text.Trim();
        if (char.IsDigit(trimmedtext, trimmedtext.Length - 1))
        {
            for (var i = trimmedtext.Length - 1; i >= 0; i--)
            {
                if (!char.IsDigit(trimmedtext, i)) return result;
                result = trimmedtext[i] + result;
            }
        }
        else if (char.IsUpper(trimmedtext, trimmedtext.Length - 1))
        {
            for (var i = trimmedtext.Length - 1; i >= 0; i--)
            {
                if (!char.IsUpper(trimmedtext.Trim(), i)) return result;
                result = trimmedtext[i] + result;
            }
        }

        return null;
    }

    private string GetLastValue(string firstPart)
    {
        if (!PreviousEntries.ContainsKey(firstPart)) return null;
        return PreviousEntries[firstPart];
    }

    private string UpgradeText(string lastText)
    {
        if (lastText == "") return lastText;
        var toIncrement = GetTextToIncrement(lastText);
        if (toIncrement == null) return lastText;

        // Numeric runs keep their width because the zero format pads to the old length, so "07"
        // becomes "08" and "99" becomes "100".
        if (int.TryParse(toIncrement, out var part))
        {
            part++;
            return lastText.Trim().Remove(lastText.Trim().LastIndexOf(toIncrement, StringComparison.Ordinal)) +
                   part.ToString(new string('0', toIncrement.Length));
        }

        return lastText.Trim().Remove(lastText.Trim().LastIndexOf(toIncrement, StringComparison.Ordinal)) +
               IncrementKey(toIncrement);
    }

    /// <summary>
    /// Counts like a base-26 odometer from the right: each 'Z' rolls to 'A' and carries, the first
    /// other letter goes up by one, and a carry out of the leftmost place adds an "A", e.g. "AZ"
    /// gives "BA" and "ZZ" gives "AAA".
    /// </summary>
    public string IncrementKey(string sKey)
    {
        var bCarryOver = 0;
        for (var iChar = sKey.Length - 1; iChar >= 0; iChar--)
            if (sKey[iChar] == 'Z')
            {
                sKey = ReplaceCharInStringAtIndex(iChar, sKey, 'A');
                bCarryOver = 1;
            }
            else
            {
                sKey = ReplaceCharInStringAtIndex(iChar, sKey, (char)(sKey[iChar] + 1));
                bCarryOver = 0;
                break;
            }

        if (bCarryOver == 1) sKey = "A" + sKey;
        return sKey;
    }

    public static string ReplaceCharInStringAtIndex(int i, string s, char c)
    {
        var sb = new StringBuilder(s);
        sb[i] = c;
        return sb.ToString();
    }

    public string GetNextText()
    {
        string finalValue;
        // A prefix with no earlier label starts the series at 1.
        if (GetLastValue(_name) == null)
        {
            PreviousEntries[_name] = "1";
            finalValue = _name + "1";
        }
        else
        {
            finalValue = _name + PreviousEntries[_name];
            finalValue = UpgradeText(finalValue);
        }

        // Storing the new run makes the next call continue from this label.
        PreviousEntries[_name] = GetTextToIncrement(finalValue);
        return finalValue;
    }
}
