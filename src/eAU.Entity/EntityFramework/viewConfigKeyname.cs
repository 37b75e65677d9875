/*
 * Carries two string key names and has no identifier property.
 */
namespace eAU_Entity.EntityFramework
{
    public class viewConfigKeyname
    {
        public string KeyDbVersion { get; set; }
        public string KeyDbSave { get; set; }
    }
}
