/*
 * An integer pixel coordinate whose two fields decide equality.
 */
namespace DigitalColoring
{
    /// <summary>
    /// 整数二维坐标(像素)，按值比较，字段名与json中的键相同
    /// </summary>
    public struct Vec2
    {
        public int x;
        public int y;

        public Vec2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj)
        {
            // Only another Vec2 can be equal, so null or any other type gives false.
            return obj is Vec2 other && other.x == x && other.y == y;
        }

        public override int GetHashCode()
        {
            // Distinct points can share a hash, for example (0,31) and (1,0) both give 31, so
            // Equals settles matches.
            return x * 31 + y;
        }
    }
}
