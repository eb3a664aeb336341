/*
 * Declares an integer ID contract, an integer Use contract and pool-state constants FREE 0, USED 1
 * and PREPARE 2.
 */
namespace WelleRia
{
    public interface IIDObject
    {
        int ID { get; set; }
    }
    public interface IPoolObject
    {
        int Use { get; set; }
    }
    public static class PoolState
    {
        public const int FREE = 0;
        public const int USED = 1;
        public const int PREPARE = 2;
    }
}
