/*
 * Three languages, valued 0 to 2 in declaration order by default.
 */
namespace DeliveryMaster.Controls
{
    public enum Language
    {
        English,
        Russian,
        Hebrew
    }
}
