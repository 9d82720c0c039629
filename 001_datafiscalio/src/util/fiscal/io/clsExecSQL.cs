/*
 * Declares clsExecSQL as a static class with no members.
 */
namespace util.fiscal.io
{
    public static class clsExecSQL
    {
    }
}
