/*
 * Marks a span in text by start index and length, along with its hash code.
 */
namespace TMPro
{
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }
}
