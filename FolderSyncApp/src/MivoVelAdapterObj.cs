/*
 * Declares an empty public class with only a parameterless constructor.
 */
namespace Pritebex.FolderSyncApp
{
    public class MivoVelAdapterObj
    {
        public MivoVelAdapterObj()
        {
        }
    }
}
