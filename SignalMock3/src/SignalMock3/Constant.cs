/*
 * Shared string constants that tell demo accounts apart from real ones.
 */
namespace SignalMock3
{
    class Constant
    {
        // setting.iniのアカウントのセクション名(サイト名 + デモ/リアル)
        public const string DEMO_ID = "_demo";
        public const string REAL_ID = "_real";
    }
}
