/*
 * A numeric input that accepts blank or whitespace text as a valid value instead of reporting a
 * parse error; any other text is parsed by the base input.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Common.Extends;
using System.Diagnostics.CodeAnalysis;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// InputNumberComp 组件
/// </summary>
public class InputNumberComp<TValue> : BootstrapInputNumber<TValue>
{
    #region Method


    protected override bool TryParseValueFromString(string value, [MaybeNullWhen(false)] out TValue result, out string validationErrorMessage)
    {
        //空字符串始终自动转成0
        if (value.IsNullOrWhiteSpace())
        {
            // default(TValue) is zero for plain numeric types but null when TValue is a nullable
            // type.
            result = default;
            validationErrorMessage = string.Empty;
            return true;
        }
        return base.TryParseValueFromString(value, out result, out validationErrorMessage);
    }
    #endregion
}
