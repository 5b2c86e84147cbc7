/*
 * Records a parsed tag's name hash, value type, and where its value lies in the text.
 */
namespace TMPro
{
    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueDecimalIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
