/*
 * Plain settings holder that pairs a Command string with a Channel string.
 */
namespace BELLAREN.AppCommon.Commands
{
    public class CommandConfiguration
    {
        public string Command { get; set; }
        public string Channel { get; set; }
    }
}
