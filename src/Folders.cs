namespace UpdaterClient
{
    public class Folders
    {
        public Folders(string source, string target)
        {
            Source = source;
            Target = target;
        }

        public string Source { get; private set; }
        public string Target { get; private set; }
    }
}
