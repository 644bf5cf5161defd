using System;
using Microsoft.Practices.Prism.ViewModel;

namespace Common.Ext.Models
{
    /// <summary>
    /// A column of a saved grid layout. IsSelected: shown in the grid; IsSelected1 and
    /// IsSelected2: ticked in the shown and in the available list of the column settings.
    /// Sorting orders by DisplayIndex.
    /// </summary>
    [Serializable]
    public class Column : NotificationObject, IComparable<Column>
    {
        public string Header { get; set; }

        public string Path { get; set; }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool _isSelected1;

        public bool IsSelected1
        {
            get { return _isSelected1; }
            set
            {
                _isSelected1 = value;
                RaisePropertyChanged("IsSelected1");
            }
        }

        private bool _isSelected2;

        public bool IsSelected2
        {
            get { return _isSelected2; }
            set
            {
                _isSelected2 = value;
                RaisePropertyChanged("IsSelected2");
            }
        }

        private int _displayIndex;

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                _displayIndex = value;
                RaisePropertyChanged("DisplayIndex");
            }
        }

        public int CompareTo(Column other)
        {
            return DisplayIndex.CompareTo(other.DisplayIndex);
        }
    }
}
