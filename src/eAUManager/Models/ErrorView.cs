/*
 * Holds an error entry with Id, a non-nullable Created time, Person text and Description.
 */
using System;

namespace eAU_Manager.Models
{
    public class ErrorView
    {  
        public int Id {get;set;}
        public System.DateTime Created {get;set;}
        public string Person {get;set;}
        public string Description {get;set;}
    }
}
