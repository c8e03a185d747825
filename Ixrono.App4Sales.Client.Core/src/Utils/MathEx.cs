using System;

namespace Ixrono.App4Sales.Client.Core.Utils
{
    public static class MathEx
    {
        /// <summary>
        /// Rounds half away from zero, as prices are rounded.
        /// </summary>
        public static decimal Round(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
