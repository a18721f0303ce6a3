/// <summary>
/// Declares ModuleName, the module's name as a compile-time string constant "DRIL".
/// </summary>
struct Defines
{
    public const string ModuleName = "DRIL";
}
