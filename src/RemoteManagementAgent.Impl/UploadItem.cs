namespace Welrodex.Tc10RemoteManagementAgent
{
    /// <summary>
    /// One uploaded file as the commit of a chunked upload names it: the file name, its folder
    /// relative to the uploaded directory, the upload's name (token) and the last write time in
    /// milliseconds since 1970-01-01 UTC.
    /// </summary>
    public struct UploadItem
    {
        public string name;
        public string path;
        public string token;
        public long modified;
    }
}
