using System;
using System.Linq;

namespace Ixrono.App4Sales.Client.Models
{
    /// <summary>
    /// An administration on a server, with the user who works in it on this device.
    /// </summary>
    public class Administration
    {
        public Administration()
        {
            Id = Guid.NewGuid();
        }

        public Administration(string name, string username, string password, string url, bool v2) : this()
        {
            Name = name;
            Username = username;
            Password = password;
            Url = url;
            V2 = v2;
        }

        public Guid Id { get; set; }
        public bool IsCurrent { get; set; }
        public bool V2 { get; set; }
        public int? HomeEditionId { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string Url { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// The folder of the administration's data: one per server, administration and user, e.g.
        /// "http___127_0_0_1_5080_demo_rep".
        /// </summary>
        public string StorageId => string.Concat($"{Url}{Name}_{Username}".Select(c => char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : '_'));
    }
}
