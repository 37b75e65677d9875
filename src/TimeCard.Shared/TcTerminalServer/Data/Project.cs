/*
 * A project as sent to terminals, built either from the allowed-projects function result or from a
 * tblPROJECT row. Both constructors map Token to ShortName and a missing Number to -1. Neither one
 * sets Activities or WorkingTimeDependent.
 */
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;


namespace Brabenia.TimeCard.TcTerminalServer.Data
{    
    [System.Serializable,DataContract]
    public class Project
    {
        [DataMember]
        public string ShortName { get; set; }
        [DataMember]
        public bool IsActiv { get; set; } = true;
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int Number { get; set; }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public DateTime? Create { get; set; }
        [DataMember]
        public DateTime? Enddate { get; set; }
        [DataMember]
        public bool WorkingTimeDependent { get; set; }
        
        /// <summary>
        /// Example: Number 7 and Name "Assembly" give "[7] - Assembly", and a missing number shows
        /// as "[-1]".
        /// </summary>
        public string GetNumAndName { get { return "[" + this.Number.ToString() + "] - " + this.Name; } }
        public Project()
        {
            this.Name = string.Empty;
        }
        [DataMember]
        public IList<Activity> Activities { get; set; }

        /// <summary>
        /// A null argument throws ArgumentException; a null Id becomes 0, and IsActiv is forced to
        /// true.
        /// </summary>
        public Project(fctGetAllowedProjects_Result project)
        {
            if (project == null) { throw new ArgumentException("project null"); }
            this.ShortName = project.Token;
            this.Create = project.Create;
            this.Enddate = project.Enddate;
            this.Id = project.Id.GetValueOrDefault(0);
            this.Name = project.Name;
            this.Number = null != project.Number ? project.Number.Value : -1;            
            this.IsActiv = true;
        }
        /// <summary>
        /// Takes IsActiv from the row's Active flag; a null row throws NullReferenceException.
        /// </summary>
        public Project(tblPROJECT project)
        {
            this.ShortName = project.Token;
            this.Create = project.Create;
            this.Enddate = project.Enddate;
            this.Id = project.Id;
            this.Name = project.Name;            
            this.Number = null != project.Number ? project.Number.Value : -1;
            IsActiv = project.Active;
        }
    }
}
