namespace NorbeVex.Rules.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Determines whether a type is part of .net familiy
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsFrameWorkType(this System.Type type)
        {
            // True only for types in the assembly that defines int, so types from other framework
            // assemblies return false.
            return typeof(int).Assembly.Equals(type.Assembly);
        }
    }
}
