using System;

namespace Ixrono.App4Sales.Client.Models
{
    public class Administration
    {
        public Administration()
        {
        }

        public Administration(string name, string username, string password, string url, bool v2)
        {
            Id = Guid.NewGuid();
            Name = name;
            Username = username;
            Password = password;
            Url = url;
            V2 = v2;
            StorageId = $"{url}{name}".ToLowerInvariant();
        }

        public Guid Id { get; set; }
        public bool IsCurrent { get; set; }
        public bool V2 { get; set; }
        public int? HomeEditionId { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string StorageId { get; set; }
        public string Url { get; set; }
        public string Username { get; set; }
    }
}
