// Stand-in for Syncfusion's SfComboBox (a licensed package no registry here serves): a list of
// items with one selection, its index and item kept in step, and SelectionChanged on each change.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum SuggestionMode
    {
        StartsWith,
        Contains
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object Value { get; set; }
    }

    public class SfComboBox : View
    {
        int _selectedIndex = -1;
        object _selectedItem;

        public IEnumerable ComboBoxSource { get; set; }
        public string Watermark { get; set; }
        public SuggestionMode SuggestionMode { get; set; }
        public string FontFamily { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                var items = ComboBoxSource?.Cast<object>().ToList();
                var index = items != null && value >= 0 && value < items.Count ? value : -1;
                if (index == _selectedIndex)
                {
                    return;
                }
                _selectedIndex = index;
                _selectedItem = index == -1 ? null : items[index];
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Value = _selectedItem });
            }
        }

        public object SelectedItem
        {
            get => _selectedItem;
            set => SelectedIndex = ComboBoxSource?.Cast<object>().ToList().IndexOf(value) ?? -1;
        }
    }
}
