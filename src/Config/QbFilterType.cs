using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RT_QbDesktopLink.Config
{
    /// <summary>
    /// One choice of a QuickBooks list (item, tax code, vendor): the QuickBooks id that is stored
    /// and the name that is shown.
    /// </summary>
    public class QbFilterType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Property-grid drop-down over a list of choices: shows each choice by Name and turns a picked
    /// Name back into the choice.
    /// </summary>
    public abstract class QbFilterTypeConverter : TypeConverter
    {
        protected abstract IEnumerable<QbFilterType> GetChoices();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(GetChoices().ToList());
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string name) return GetChoices().FirstOrDefault(f => f.Name == name);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string)) return (value as QbFilterType)?.Name ?? string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>The item drop-down of the mapping grid (MapItemService's list).</summary>
    public class MapItemConverter : QbFilterTypeConverter
    {
        protected override IEnumerable<QbFilterType> GetChoices() => MapItemService.GetTypeList();
    }

    /// <summary>The sales tax code drop-down of the mapping grid (MapTaxCodeService's list).</summary>
    public class MapTaxCodeConverter : QbFilterTypeConverter
    {
        protected override IEnumerable<QbFilterType> GetChoices() => MapTaxCodeService.GetTypeList();
    }
}
