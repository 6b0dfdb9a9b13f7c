/*
 * Two values naming the story languages, Chinese and English.
 */
namespace brimetor.Models
{
    public enum Languages
    {
        Chinese, English
    }
}
