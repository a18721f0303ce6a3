// Stand-in for the maker's AO assembly (Ixvera.IFace.AO): an active object that the settings code only locks on.
namespace Ixvera.IFace.AO
{
    public interface IActiveObject
    {
    }

    public static class ActiveObjectFactory
    {
        class ActiveObject : IActiveObject
        {
        }

        public static IActiveObject CreateActiveObject()
        {
            return new ActiveObject();
        }
    }
}
