/*
 * Stand-in for the 3D toolkit's ModelImporter (part of a renderer, not served here). It does not
 * read model formats: Load gives an empty model group for a file that exists, so the program's
 * devices get a model to place and transform.
 */
using System.IO;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace HelixToolkit.Wpf
{
    public class ModelImporter
    {
        public Model3DGroup Load(string path, Dispatcher dispatcher = null, bool freeze = false)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("Model file not found", path);
            return new Model3DGroup();
        }
    }
}
