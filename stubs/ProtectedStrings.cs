// Stand-in for the store of hidden message texts that CtrlFConstantes reads. The store is not in the
// project: nothing is decoded here and no text takes its place. Read gives a neutral marker made from
// the offset, distinct for each offset, so that each check still throws its own marker.
namespace ProtectedStrings
{
    public static class Reader
    {
        public static object Read(int offset)
        {
            return "ProtectedStrings@" + offset;
        }
    }
}
