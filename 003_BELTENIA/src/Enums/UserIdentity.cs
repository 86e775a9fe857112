/*
 * Two role codes; 學生 = 2 matches UserType 2 in password updates.
 */
namespace BELTENIA.Enums
{
    public enum UserIdentity
    {
        老師 = 1,
        學生 = 2
    }
}
