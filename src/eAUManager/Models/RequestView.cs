/*
 * Lists one request by its Id, Name and AU_AG date.
 */
using System;

namespace eAU_Manager.Models
{
    public class RequestView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public System.DateTime AU_AG { get; set; }
    }
}
