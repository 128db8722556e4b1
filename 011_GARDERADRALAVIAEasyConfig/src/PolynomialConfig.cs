/*
 * Parameter config for a polynomial that holds a format string, a unit, a list of integer indices
 * and a list of double coefficients. The lists are created empty in the constructor and can be
 * replaced only inside the class. Clone gives the copy new lists with the same elements, so adding
 * to one config's lists leaves the other's unchanged, and then calls CopyConfigTo.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class PolynomialConfig : ParameterConfig
    {
        public string Format { get; set; }
        public string Unit { get; set; }
        public List<int> Indices { get; private set; }
        public List<double> Coefficients { get; private set; }

        public PolynomialConfig(Uri uri)
            : base(uri)
        {
            // The lists start empty and never null, so callers can add to them directly.
            Indices = new List<int>();
            Coefficients = new List<double>();
        }

        public override ParameterConfig Clone()
        {
            var config = new PolynomialConfig(Uri);
            config.Format = Format;
            config.Unit = Unit;
            config.Indices = new List<int>(Indices);
            config.Coefficients = new List<double>(Coefficients);
            CopyConfigTo(config);
            return config;
        }
    }
}
