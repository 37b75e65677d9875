/*
 * Response carrying one project, which is copied from its database row.
 */
using Brabenia.TimeCard.TcTerminalServer.Data;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Responses
{
  [DataContract]
  public class ProjectResponse : Response
  {

    public ProjectResponse(EntityFramework.tblPROJECT project)
    {
      // A null row yields a response whose Project is null.
      if (project == null)
      {

        this.Project = null;
      }
      else
      {
        Project = new Project();

        Project.Id = project.Id;
        // A missing project number is sent as -1.
        Project.Number = project.Number.HasValue ? project.Number.Value : -1;
        Project.Name = project.Name;
        Project.ShortName = project.Token;
        Project.IsActiv = project.Active;
        Project.WorkingTimeDependent = project.WorkingTimeDependent;
        Project.Enddate = project.Enddate;
        Project.Create = project.Create;
      }
    }
    public ProjectResponse() { }
    [DataMember]
    public Project Project { get; set; }
  }
}
