/*
 * Names a service and its HTTP URL; both are set in the constructor and can only be read from
 * outside.
 */
namespace BELLAREN.Infrastructure
{
    public class ServiceDescriptor
    {
        public string Name { get; private set; }

        public string HttpUrl { get; private set; }

        public ServiceDescriptor(string name, string httpUrl)
        {
            Name = name;
            HttpUrl = httpUrl;
        }
    }
}
