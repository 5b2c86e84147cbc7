/*
 * TagType values are powers of two; TagUnits selects pixels, font units or percentage.
 */
using UnityEngine;

namespace TMPro
{
    public enum TagType { None = 0, NumericalValue = 1, StringValue = 2, ColorValue = 4 };

    public enum TagUnits { Pixels, FontUnits, Percentage };
}
