/*
 * Connection options that point NinjaTrader at the LPOpenConnect adapter through AdapterClassType
 * and set Provider to the numeric value 1010 in the constructor.
 */
using System;
using System.ComponentModel;
using NinjaTrader.Cbi;

namespace NinjaTrader.NinjaScript.Adapters
{
    public class LPOpenConnectOptions : CustomConnectOptions
    {
        /// <summary>
        /// Browsable(false) keeps this property out of the options property grid.
        /// </summary>
        [Browsable(false)]
        public override Type AdapterClassType => typeof(LPOpenConnect);
        public LPOpenConnectOptions()
        {
            Provider = (Provider)1010;
        }
    }
}
