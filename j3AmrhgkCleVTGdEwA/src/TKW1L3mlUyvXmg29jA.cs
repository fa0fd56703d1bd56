// Obfuscator leftover: the initializer stubs the obfuscated files call first thing in
// constructors and static constructors. They have nothing to set up. Internal, compiled once
// into each project.
namespace j3AmrhgkCleVTGdEwA
{
    internal static class TKW1L3mlUyvXmg29jA
    {
        internal static void BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC()
        {
        }

        internal static void BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG()
        {
        }

        internal static void FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN()
        {
        }

        internal static void HMGLACIIPPNEBMOMGKHEJLPLEKNEKFLAKHJF()
        {
        }

        internal static void IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ()
        {
        }

        internal static void MKNCJFDFFIBIHBPCFCJAPINGJMFPIAHECGJK()
        {
        }
    }
}
