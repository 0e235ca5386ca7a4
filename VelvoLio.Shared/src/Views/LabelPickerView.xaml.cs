/*
 * Shows a bound collection as strings in a Xamarin.Forms Picker named pkr inside a Frame. It keeps
 * three views of the choice in step: the picker's index, SelectedItem, and SelectedValue, which is
 * read from the item's SelectedValuePath property. Changing ItemsSource rebuilds the picker's
 * strings and subscribes to INotifyCollectionChanged so that later adds, removes, replaces and
 * resets are mirrored. Sync starts from whichever side moved: a picker index change sets
 * SelectedItem and SelectedValue, a SelectedItem change finds its index and value, and a
 * SelectedValue change finds the matching item and index. The shared _disableNestedCalls flag is
 * raised around each cross-update so the change callbacks it triggers return early instead of
 * running again.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LabelPickerView : Frame
	{
		/// <summary>
		/// Re-entrancy guard shared by every sync path. It is true while this class itself writes
		/// SelectedItem, SelectedValue or pkr.SelectedIndex, so the callbacks those writes trigger
		/// return at once.
		/// </summary>
		private bool _disableNestedCalls;

		#region Properties

		/// <summary>
		/// Name of a property read by reflection from each item to build its picker text; null or
		/// whitespace means the item's ToString() is used. It is read only when entries are added,
		/// so changing it later does not relabel existing entries.
		/// </summary>
		public string DisplayMemberPath { get; set; }

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}
        	public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            		nameof(ItemsSource),
            		typeof(IEnumerable),
            		typeof(LabelPickerView),
            		defaultBindingMode: BindingMode.OneWay,
            		propertyChanged: OnItemsSourceChanged);

        	public object SelectedItem
        	{
            		get => GetValue(SelectedItemProperty);
            		// Both sides are typed object, so == compares references here; an equal but
            		// distinct instance still gets stored and resynced.
            		set
            		{
                		if (SelectedItem == value)
                    			return;
                
                		SetValue(SelectedItemProperty, value);
                		InternalSelectedItemChanged();
            		}
        	}
        	/// <summary>
        	/// TwoWay so a pick made in the picker flows back to the bound source.
        	/// </summary>
        	public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            		nameof(SelectedItem),
            		typeof(object),
            		typeof(LabelPickerView),
            		defaultBindingMode: BindingMode.TwoWay,
            		propertyChanged: OnSelectedItemChanged);

        	public object SelectedValue
        	{
            		get => GetValue(SelectedValueProperty);
            		set
            		{
                		// Unlike SelectedItem, there is no early return for an unchanged value, so
                		// each assignment reruns the value lookup.
                		SetValue(SelectedValueProperty, value);
                		InternalSelectedValueChanged();
            		}
        	}
        	public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(
            		nameof(SelectedValue),
            		typeof(object),
            		typeof(LabelPickerView),
            		defaultBindingMode: BindingMode.TwoWay,
            		propertyChanged: OnSelectedValueChanged);

        	/// <summary>
        	/// When null or whitespace, SelectedValue is never derived from items, and setting it
        	/// from outside selects nothing.
        	/// </summary>
        	public string SelectedValuePath { get; set; }

		public static readonly BindableProperty TitleProperty = BindableProperty.Create(
                                                                        nameof(Title),
                                                                        typeof(string),
                                                                        typeof(LabelPickerView),
                                                                        defaultValue: string.Empty,
                                                                        defaultBindingMode: BindingMode.OneWay,
                                                                        propertyChanged: null);

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
                                                        nameof(Text),
                                                        typeof(string),
                                                        typeof(LabelPickerView),
                                                        defaultValue: string.Empty,
                                                        defaultBindingMode: BindingMode.OneWay,
															propertyChanged: (b, o, n) =>
															{
                                                  ((LabelPickerView)b).Text = (string)n;
                                                });
		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}
		#endregion


		/// <summary>
		/// Only Content gets this control as its binding context, so the control's own
		/// BindingContext still comes from its parent and outer bindings on SelectedItem or
		/// ItemsSource keep resolving against it.
		/// </summary>
		public LabelPickerView()
		{
			InitializeComponent();
			Content.BindingContext = this;
			pkr.SelectedIndexChanged += OnSelectedIndexChanged;
		}

	    /// <summary>
	    /// Raised from OnSelectedItemChanged with the new SelectedItem, including null when the
	    /// selection is cleared.
	    /// </summary>
	    public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

	    private void InstanceOnItemsSourceChanged(object oldValue, object newValue)
	    {
	        // Clearing the entries can move pkr.SelectedIndex; the guard stops
	        // OnSelectedIndexChanged from wiping the bound selection during the rebuild.
	        _disableNestedCalls = true;

	        pkr.Items.Clear();

	        // The old collection is unsubscribed first so a replaced collection no longer edits
	        // this picker.
	        if (oldValue is INotifyCollectionChanged oldObserver)
	            oldObserver.CollectionChanged -= ItemsSource_CollectionChanged;

	        if (newValue is INotifyCollectionChanged newObserver)
	            newObserver.CollectionChanged += ItemsSource_CollectionChanged;

	        if (!Equals(newValue, null)) {
	            var isDisplayMemberSet = !string.IsNullOrWhiteSpace(DisplayMemberPath);

				// add elements
	            foreach (var item in (IEnumerable)newValue) {
		            if (isDisplayMemberSet) {
		                // The property is looked up on each item's runtime type, so items of mixed
		                // types work as long as each has a property with this name.
		                var prop = item.GetType().GetRuntimeProperty(DisplayMemberPath);

		                pkr.Items.Add(prop.GetValue(item).ToString());
		            } else {
		                pkr.Items.Add(item.ToString());
		            }
		        }

			    pkr.SelectedIndex = -1;
			    _disableNestedCalls = false;

			    // An existing selection is re-applied to the new entries, with SelectedItem taking
			    // priority. Example: items A, B, C with SelectedItem already B gives index 1.
			    if (SelectedItem != null) {
			        InternalSelectedItemChanged();
			        return;
			    }

                if (!string.IsNullOrWhiteSpace(SelectedValuePath) && SelectedValue != null)
                {
                    InternalSelectedValueChanged();
                    return;
                }
		    } else {
	            // With no source, the selection is cleared under the guard. ItemSelected still
	            // fires, because OnSelectedItemChanged raises it before checking the guard.
	            _disableNestedCalls = true;

                pkr.SelectedIndex = -1;

	            SelectedItem = null;
	            SelectedValue = null;

	            _disableNestedCalls = false;
	        }
	    }

	    private void InternalSelectedItemChanged()
	    {
	        // Linear scan using Equals on each item. The counter i advances for every enumerated
	        // item, so it matches the picker position. When nothing matches, index stays -1 and
	        // SelectedValue becomes null, which clears the picker.
	        if (_disableNestedCalls)
	            return;

		    // get index of item
		    var index = -1;
		    object selectedValue = null;
		    if (ItemsSource != null) {
				var i = 0;
				var isSelectedValuePathSet = !string.IsNullOrWhiteSpace(SelectedValuePath);
				foreach (var item in ItemsSource) {
					if (item != null && item.Equals(SelectedItem)) {
						index = i;

						if (!isSelectedValuePathSet)
                            break;

                        var pinfo = item.GetType().GetRuntimeProperty(SelectedValuePath);
				        selectedValue = pinfo.GetValue(item);
				        break;
					}

					++i;
				}
            }

            // Without the guard, setting SelectedValue would run InternalSelectedValueChanged and
            // could switch to a different item that shares the same value.
            _disableNestedCalls = true;
            SelectedValue = selectedValue;
            pkr.SelectedIndex = index;
            _disableNestedCalls = false;
        }

        private void InternalSelectedValueChanged()
        {
            if (_disableNestedCalls)
                return;

            // Without a value path there is nothing to compare, so the current item and index are
            // left as they are.
            if (string.IsNullOrWhiteSpace(SelectedValuePath))
                return;

            var index = -1;
            object selectedItem = null;
            var isSelectedValuePathSet = !string.IsNullOrWhiteSpace(SelectedValuePath);

            if (ItemsSource != null && isSelectedValuePathSet)
            {
                var i = 0;
                foreach (var item in ItemsSource)
                {
                    if (item != null)
                    {
                        var pinfo = item.GetType().GetRuntimeProperty(SelectedValuePath);
                        // The static Equals handles a null property value. The first match wins:
                        // items with Id 5, 7, 7 and SelectedValue 7 give index 1.
                        if (Equals(pinfo.GetValue(item), SelectedValue))
                        {
                            index = i;
                            selectedItem = item;
                            break;
                        }
                    }
                    ++i;
                }
            }

            // set selected value and index
            _disableNestedCalls = true;
            SelectedItem = selectedItem;
            pkr.SelectedIndex = index;
            _disableNestedCalls = false;
        }

	    private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var isDisplayMemberSet = !string.IsNullOrWhiteSpace(DisplayMemberPath);

		    // element added
			if (e.Action == NotifyCollectionChangedAction.Add) {
				foreach (var item in e.NewItems) {
				    if (isDisplayMemberSet) {
                        var prop = item.GetType().GetRuntimeProperty(DisplayMemberPath);

                        pkr.Items.Add(prop.GetValue(item).ToString());
                    } else {
				        pkr.Items.Add(item.ToString());
                    }
				}
			} else if (e.Action == NotifyCollectionChangedAction.Remove) {
				foreach (var item in e.OldItems) {
                    if (isDisplayMemberSet) {
                        var prop = item.GetType().GetRuntimeProperty(DisplayMemberPath);

                        // Removal is by text, so when labels repeat, the first entry with that
                        // text is removed.
                        pkr.Items.Remove(prop.GetValue(item).ToString());
                    } else {
				        pkr.Items.Remove(item.ToString());
                    }
				}
			} else if (e.Action == NotifyCollectionChangedAction.Replace) {
				// Replacements with a display path are written by position from NewStartingIndex.
				// Example: start 2 with two new items writes slots 2 and 3, and slots past the end
				// are skipped.
				var position = e.NewStartingIndex;
				foreach (var item in e.NewItems) {
                    if (isDisplayMemberSet) {
                        var prop = item.GetType().GetRuntimeProperty(DisplayMemberPath);

                        var index = position++;
                        if (index > -1 && index < pkr.Items.Count)
                            pkr.Items[index] = prop.GetValue(item).ToString();
                    } else {
                        var index = pkr.Items.IndexOf(item.ToString());

                        if (index > -1)
                            pkr.Items[index] = item.ToString();
                    }
				}
			} else if (e.Action == NotifyCollectionChangedAction.Reset) {
				pkr.Items.Clear();

				if (e.NewItems != null) {
					foreach (var item in e.NewItems) {
	                    if (isDisplayMemberSet) {
	                        var prop = item.GetType().GetRuntimeProperty(DisplayMemberPath);

	                        pkr.Items.Remove(prop.GetValue(item).ToString());
	                    } else {
					        var index = pkr.Items.IndexOf(item.ToString());

					        if (index > -1)
					            pkr.Items[index] = item.ToString();
	                    }
	                }
				} else {
	                // elements are clear
			        _disableNestedCalls = true;
			        SelectedItem = null;
                    pkr.SelectedIndex = -1;
                    SelectedValue = null;
                    _disableNestedCalls = false;
                }
            }
		}

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Skips the rebuild when the value changes between two nulls.
			if (Equals(newValue, null) && Equals(oldValue, null))
				return;

			((LabelPickerView) bindable).InstanceOnItemsSourceChanged(oldValue, newValue);
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (_disableNestedCalls)
			    return;

		    // value cleared?
		    if (pkr.SelectedIndex < 0 || ItemsSource == null || !ItemsSource.GetEnumerator().MoveNext())
		    {
                _disableNestedCalls = true;

                if (pkr.SelectedIndex != -1)
                    pkr.SelectedIndex = -1;

		        SelectedItem = null;
                SelectedValue = null;

                _disableNestedCalls = false;
                return;
            }

            // The guard stays up while SelectedItem and SelectedValue are assigned, so neither
            // internal sync method rescans the list; ItemSelected still fires from the property
            // callback.
            _disableNestedCalls = true;

			// get selected item/value
			var i = 0;
		    var isSelectedValuePathSet = !string.IsNullOrWhiteSpace(SelectedValuePath);

            foreach (var item in ItemsSource) {
				if (i == pkr.SelectedIndex) {
					SelectedItem = item;

				    if (!isSelectedValuePathSet)
				        break;

					var prop = item.GetType().GetRuntimeProperty(SelectedValuePath);
					SelectedValue = prop.GetValue(item);
					break;
				}

				++i;
			}

            _disableNestedCalls = false;
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var labelPickerView = (LabelPickerView)bindable;
            // The event is raised before the guard check inside InternalSelectedItemChanged, so it
            // fires even for updates this class makes itself.
            labelPickerView.ItemSelected?.Invoke(labelPickerView, new SelectedItemChangedEventArgs(newValue));

            labelPickerView.InternalSelectedItemChanged();
        }

        private static void OnSelectedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelPickerView)bindable).InternalSelectedValueChanged();
        }
    }
}
