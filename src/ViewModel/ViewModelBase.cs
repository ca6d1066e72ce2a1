using System;
using System.Diagnostics;
using System.ComponentModel;

namespace dlytmusic.ViewModel
{
	/// <summary>
	/// Base class for all ViewModel classes in the application.
	/// It provides support for property change notifications 
	/// and has a DisplayName property.
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged, IDisposable
	{
		// event
		public event PropertyChangedEventHandler PropertyChanged;

		#region Constructor
		/// <summary>
		/// Protected, so only subclasses create instances.
		/// </summary>
		protected ViewModelBase()
		{

		}
		#endregion // Constructor

		#region DisplayName

		/// <summary>
		/// Returns the user-friendly name of this object.
		/// Child classes can set this property to a new value,
		/// or override it to determine the value on-demand.
		/// </summary>
		public virtual string DisplayName { get; protected set; }

		#endregion // DisplayName

		#region Debugging Aides

		/// <summary>
		/// Checks that this object has a public property with
		/// the specified name. Calls to this method are omitted
		/// in a Release build.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real,  
			// public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				string msg = "Invalid property name: " + propertyName;

				// The setter is private and the default is false, so an unknown name throws only
				// if a subclass overrides this property to return true, and only in DEBUG builds.
				if (this.ThrowOnInvalidPropertyName)
					throw new Exception(msg);
			}
		}

		/// <summary>
		/// Returns whether an exception is thrown when an invalid
		/// property name is passed to the VerifyPropertyName method.
		/// The default value is false.
		/// </summary>
		virtual protected bool ThrowOnInvalidPropertyName { get; private set; }

		#endregion // Debugging Aides


		#region INotifyPropertyChanged Members
		/// <summary>
		/// Raises only this class's PropertyChanged event. A subclass that hides it with its own
		/// event must raise that one instead.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copied to a local so a handler removed between the null check and the call cannot
			// cause a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}
		#endregion // INotifyPropertyChanged Members

		#region IDisposable Members
		/// <summary>
		/// Only runs OnDispose, so subclasses put their cleanup there.
		/// </summary>
		public void Dispose()
		{
			this.OnDispose();
		}

		/// <summary>
		/// Child classes can override this method to perform
		/// clean-up logic, such as removing event handlers.
		/// </summary>
		protected virtual void OnDispose()
		{
		}

		#endregion // IDisposable Members

	}
}
