/*
 * Holds a user profile's Id, Name and Description, with no behaviour.
 */
using System.IO.Compression;

namespace eAU_Manager.Models
{
    public class UserProfileView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    } 
}
