/*
 * Bindable menu entry that pairs a target view model type with an icon, an ordering sequence and
 * an editable flag.
 */
namespace Ixrono.App4Sales.Client.Core.Models
{
    using System;
    using Ixrono.App4Sales.Client.Models.Enums;
    using Ixrono.MvvmcrossEx.Core.Extensions;
    using Ixrono.MvvmcrossEx.Models;

    public class MenuItem : NotifyPropertyChanged
    {
        private string _title;
        
        public MenuItem(Type viewModelType, string title, A4SIcon icon, int sequence, bool editable = false)
        {
            this.ViewModelType = viewModelType;
            // Title is set through the virtual property, so a subclass override runs here.
            this.Title = title;
            this.Icon = icon;
            this.Sequence = sequence;
            this.Editable = editable;
        }

        public virtual string Title
        {
            // The raw title is stored and translated on every read, so a language switch shows up
            // on the next read.
            get => _title.Translate();
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public Type ViewModelType { get; set; }

        public A4SIcon Icon { get; set; }

        public bool Editable { get; set; }

        public int Sequence { get; set; }
    }
}
