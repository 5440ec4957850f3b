/*
 * Choices for how spreadsheet data is applied to existing terms.
 */
using UnityEngine;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }
}
