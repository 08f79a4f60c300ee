/*
 * Bindable key/value entry with an Order number. Setters raise change notifications through
 * Prism's SetProperty, while the constructor writes the fields directly and raises none. CompareTo
 * sorts by Order alone.
 */
using System;
using Prism.Mvvm;

namespace Infrastructure.Models {
	public class OrderedKeyValuePair : BindableBase, IComparable {
		int _order;
		string _key;
		string _value;

		public int Order {
			get {
				return _order;
			}

			set {
				SetProperty(ref _order, value);
			}
		}

		public string Key {
			get {
				return _key;
			}
			set {
				SetProperty(ref _key, value);
			}
		}

		public string Value {
			get {
				return _value;
			}

			set {
				SetProperty(ref _value, value);
			}
		}

		public OrderedKeyValuePair(int order, string key, string value) {
			_order = order;
			_key = key;
			_value = value;
		}

		/// <summary>
		/// Equal Order gives 0 even when keys differ. Any object not exactly of this type,
		/// subclasses included, sorts before this entry. A null argument throws at GetType.
		/// </summary>
		public int CompareTo(object obj) {
			if (obj.GetType() == typeof(OrderedKeyValuePair)) {
				var ordVal = obj as OrderedKeyValuePair;
				if (ordVal == null) {
					return -1;
				}
				if (this._order < ordVal.Order) {
					return -1;
				} else if (this._order == ordVal.Order) {
					return 0;
				} else if (this._order > ordVal.Order) {
					return 1;
				}
			}
			return -1;
		}
	}
}
