// Stand-in for the maker's ErrorCodes assembly (Ixvera.IFace.ErrorCodes): only named in a using, so it holds one empty type.
namespace Ixvera.IFace.ErrorCodes
{
    internal class ErrorCodes
    {
    }
}
