/*
 * Base for view models that notify listeners only when a field really changes, and mark themselves
 * dirty on any notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using XLabs.Ioc;
using XLabs.Serialization;

namespace com.dallato.app
{
	public class BaseViewModel:INotifyPropertyChanged
	{
		/// <summary>
		/// Set by every change notification; nothing here clears it.
		/// </summary>
		bool isDirty=false;
		bool _isbusy=false;
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			isDirty = true;
			var changed = PropertyChanged;
			if(changed != null)
				changed(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Equal values by the default comparer return false and raise no events; otherwise it
		/// stores the value, notifies the caller's property, then each extra name, then runs
		/// action.
		/// </summary>
		protected bool SetField<T>(ref T field, T value, Action action=null, IEnumerable<string> additionalprops=null, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			this.OnPropertyChanged(propertyName);
			if (additionalprops != null)
				foreach (string p in additionalprops) {
					this.OnPropertyChanged (p);
				}

			if (action != null)
				action ();
			return true;
		}

		public bool IsBusy{ get { return _isbusy; } set { SetField (ref _isbusy, value); } }
		public bool IsDirty{ get { return isDirty; }  }
		public BaseViewModel()	{
			
		}
	}

	public class ReadOnlyWrapperViewModel<T>:BaseViewModel{
		T _item;
		public T Item { get { return _item; } private set { SetField (ref _item, value); } }
		/// <summary>
		/// A non-default item makes IsDirty true at once; null for a class type equals the field,
		/// so IsDirty stays false.
		/// </summary>
		public ReadOnlyWrapperViewModel(T item)		{
			Item = item;
		}
	}
}
