/*
 * Two empty classes: TestPermissionAttribute ignores its permission argument, and Ssasdads has one
 * empty method.
 */
namespace BellarenTestRole
{
    public class TestPermissionAttribute
    {
        public TestPermissionAttribute(string permission)
        {
        }
    }

    public class Ssasdads
    {
        public void Test1()
        {

        }
    }

}
