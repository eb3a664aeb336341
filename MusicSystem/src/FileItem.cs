/*
 * Pairs a display name with a file name for one module entry, and ToString yields the display name
 * used as list text.
 */
namespace MusicSystem
{
    public struct FileItem
    {
        
        public string Name;
        public string FileName;

        public override string ToString()
        {                       
            return Name;
        }

        public void LoadModule()
        {
        }

        public void UnLoadModule()
        {
            
        }

    }
}
