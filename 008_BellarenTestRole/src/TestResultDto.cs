/*
 * Plain result DTO with a nullable string Status and a TestEnum1 StatusEnum.
 */
namespace BellarenTestRole
{
    public class TestResultDto
    {
        public string? Status { get; set; }
        public TestEnum1 StatusEnum { get; set; }
    }
}
