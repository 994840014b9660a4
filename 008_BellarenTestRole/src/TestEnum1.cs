/*
 * Three options whose values are 0, 2 and 4; 1 and 3 are unused.
 */
namespace BellarenTestRole 
{
    public enum TestEnum1
    {
        OPTION1,
        OPTION2 = 2,
        OPTION3  = 4
    }
}
