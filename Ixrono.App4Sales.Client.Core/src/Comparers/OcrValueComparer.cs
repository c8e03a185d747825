/*
 * Orders OCR values by the entity name of their selected value and places every value named
 * "_None_" after all the others. Values with equal names are ordered by SortNumber.
 */
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Core.Comparers
{
    public class OcrValueComparer : IComparer<OcrValueView>
    {
        public int Compare(OcrValueView x, OcrValueView y)
        {
            // Returning -1 when only y is "_None_" puts x first. Two "_None_" values compare as
            // equal whatever their SortNumber.
            if (y.SelectedValue.EntityName.Equals("_None_"))
            {
                if (!x.SelectedValue.EntityName.Equals("_None_"))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else if (x.SelectedValue.EntityName.Equals("_None_"))
            {
                if (!y.SelectedValue.EntityName.Equals("_None_"))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            // string.Compare with two arguments orders by the current culture's rules.
            var stringCompareValue = string.Compare(x.SelectedValue.EntityName, y.SelectedValue.EntityName);
            if (stringCompareValue == 0)
            {
                return x.SortNumber.CompareTo(y.SortNumber);
            }
            else
            {
                return stringCompareValue;
            }
        }
    }
}
