namespace Bralefen.Serialization
{
    public static class Verifyer
    {
        /// <summary>
        /// Two values are equal when they give the same JSON.
        /// </summary>
        public static bool TestEqual(Jsonlizable a, Jsonlizable b)
        {
            return Jsonlization.Jsonlize(a) == Jsonlization.Jsonlize(b);
        }
    }
}
