namespace prinoDor.Entities
{
    /// <summary>A file or folder as the views and the file cache (SystemInfo.htprinoDorFiles) hold it; equal when the full names are.</summary>
    public class FileInfoObj
    {
        public string Name { get; set; }
        public string FullName { get; set; }

        public override bool Equals(object obj)
        {
            FileInfoObj other = obj as FileInfoObj;
            return other != null && other.FullName == FullName;
        }

        public override int GetHashCode()
        {
            return FullName == null ? 0 : FullName.GetHashCode();
        }
    }
}
