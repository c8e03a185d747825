using System;
using System.Linq;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
	public static class CustomerExtensions
	{
		/// <summary>
		/// Converts the full blown customer to its CustomerLite model
		/// </summary>
		/// <param name="customer">Customer.</param>
		public static CustomerLite ConvertToLite(this Customer customer)
		{
			return new CustomerLite
			{
				Index = customer.Index,
				CustomerGuid = customer.CustomerGuid,
				Code = customer.Code,
				ContactFullName = customer.MainContactPerson?.FullName,
				Name = customer.Name,
				VisitAddress = customer.VisitAddress,
				DeliveryAddress = customer.DeliveryAddress,
				Latitude = customer.Latitude,
				Longitude = customer.Longitude
			};
		}

		public static string GetCurrencySymbol(this Customer customer, OrderType orderType, string defaultCurrency = null)
		{
			// The order type's price list currency goes first, then the customer's price list
			// currency, then the default.
			var priceList = Mvx.IoCProvider.Resolve<IStorageService>().GetList<PriceList>().FirstOrDefault(e => e.Id == orderType?.PriceList);
			if (!string.IsNullOrEmpty(priceList?.Currency))
				return priceList?.Currency;

			if (!string.IsNullOrEmpty(customer?.PriceList?.Currency))
				return customer.PriceList.Currency;

			return defaultCurrency;
		}

		/// <summary>
		/// Coverts the group definition to a viewmodel with the defintion and fields
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="customer">Customer.</param>
		/// <param name="allFieldsVisible">True if fields with no app4sales visibility will shown as well</param>
		public static NewCustomerGroupViewModel ToViewModel(this NewCustomerGroup group, Customer customer, bool allFieldsVisible)
		{
			return new NewCustomerGroupViewModel
			{
				GroupDefinition = group,
				Expanded = !group.IsCollapsable,
				Fields = group.Fields
								.Where(x => (x.VisibleApp4Sales || allFieldsVisible) && string.IsNullOrWhiteSpace(x.ValueToBackoffice))
								.OrderBy(x => x.App4SalesSequence)
								.ConvertAll(x => x.ToViewModel(customer)),
			};
		}

		/// <summary>
		/// Converts the field to a viewmodel wanted by the fields layout
		/// </summary>
		public static NewCustomerFieldViewModel ToViewModel(this NewCustomerField field, Customer customer)
		{
			var vm = new NewCustomerFieldViewModel
			{
				Type = field.GetTypeOfField()
			};

			// The definition is copied so that defaults set for this customer do not change the
			// shared group definition. Dropdown values are assigned to the copy explicitly.
			var fieldDef = field.ShallowCopy();
			fieldDef.DropdownValues = field.DropdownValues;

			// If we have a custom customer we're 'editting' a customer, so use the current values as default values
			if (customer != null)
			{
				// Root entitytype's properties can be found under the "customer" entitytype and available through the label.
				switch (fieldDef.EntityType?.ToLowerInvariant())
				{
					case "visitaddress":
						fieldDef.DefaultValue = customer.Visit?.GetValue(fieldDef.UniqueName);
						break;
					case "deliveryaddress":
						fieldDef.DefaultValue = customer.Delivery?.GetValue(fieldDef.UniqueName);
						break;
					case "maincontactperson":
						fieldDef.DefaultValue = customer.MainContactPerson?.GetValue(fieldDef.UniqueName);
						break;
					default:
						fieldDef.DefaultValue = customer.GetValue(fieldDef.UniqueName);
						break;
				}

				// If it did not exist as a field/property, we try the dynamicfield.
				if (customer.DynamicFields != null && string.IsNullOrWhiteSpace(fieldDef.DefaultValue))
				{
					if (fieldDef.CustomFieldId != null)
					{
						if (customer.DynamicFields.ContainsKey(fieldDef.CustomFieldId.Value))
						{
							var freeField = customer.DynamicFields[fieldDef.CustomFieldId.Value];
							// This actually works because the freefields were added as a property in the portal.
							fieldDef.DefaultValue = freeField.Value;
						}
					}
				}
			}


			vm.FieldDefinition = fieldDef;

			return vm;
		}

		public static NewCustomerFieldType GetTypeOfField(this NewCustomerField definition)
		{
			// Special cases first
			if (definition.FieldType.IsEquals("Gender"))
			{
				return NewCustomerFieldType.Gender;
			}
			else if (definition.FieldType.IsEquals("Password") || definition.FieldType.IsEquals("ConfirmPassword"))
			{
				return NewCustomerFieldType.Password;
			}
			else if (definition.FieldType.IsEquals("Country"))
			{
				return NewCustomerFieldType.Country;
			}
			else if (definition.FieldType.IsEquals("Language"))
			{
				return NewCustomerFieldType.Language;
			}
			else if (definition.UniqueName.IsEquals("UsesPriceField"))
			{
				return NewCustomerFieldType.PriceList;
			}
			else if (definition.UniqueName.IsEquals("VatLiable"))
			{
				return NewCustomerFieldType.VatLiable;
			}
			else if(definition.UniqueName.IsEquals("PaymentConditionCode"))
			{
				return NewCustomerFieldType.PaymentCondition;
			}
			else if (definition.FieldType.IsEquals("numeric") || definition.FieldType.IsEquals("number"))
			{
				return NewCustomerFieldType.Numeric;
			}
			else if (definition.FieldType.IsEquals("date") || definition.FieldType.IsEquals("datetime"))
			{
				return NewCustomerFieldType.Date;
			}
			else if (definition.FieldType.IsEquals("bool") || definition.FieldType.IsEquals("boolean"))
			{
				return NewCustomerFieldType.Boolean;
			}
			else if (definition.FieldType.IsEquals("dropdown"))
			{
				return NewCustomerFieldType.Dropdown;
			}
			return NewCustomerFieldType.Text;
		}
	}
}
