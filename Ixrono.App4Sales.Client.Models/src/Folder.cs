/*
 * Names the app's storage folders as relative paths. Nested folders are built with Path.Combine,
 * so the separator follows the platform; for example, ImagesItems is "Images/Items" on Unix-like
 * systems.
 */
using System.Collections.Generic;
using System.IO;

namespace Ixrono.App4Sales.Client.Models
{
    public static class Folder
    {
        /// <summary>
        /// Holds every folder above, nested ones included, with each placed after its parent. A new
        /// folder property is missing from this list unless it is added here, and each read builds
        /// a new list.
        /// </summary>
        public static List<string> RootDirectories => new List<string> { BusinessCard, Customers, CustomersDashboards, CustomersLite, Images, ImagesEditions, ImagesItems, ImagesMoodPictures, Items, ItemsFreeFields, OfflineCustomerNotes, OfflineNewCustomers, Orders };
        public static string BusinessCard => "BusinessCard";
        public static string Customers => "Customers";
        public static string CustomersDashboards => Path.Combine(Customers, "Dashboards");
        public static string CustomersLite => "CustomersLite";
        public static string Images => "Images";
        public static string ImagesEditions => Path.Combine(Images, "Editions");
        public static string ImagesItems => Path.Combine(Images, "Items");
        public static string ImagesMoodPictures => Path.Combine(Images, "MoodPictures");
        public static string Items => "Items";
        public static string ItemsFreeFields => Path.Combine(Items, "FreeFields");
        public static string OfflineCustomerNotes => "OfflineCustomerNotes";
        public static string OfflineNewCustomers => "OfflineNewCustomers";
        public static string Orders => "Orders";
    }
}
