/*
 * Command options; File and Commands start as non-null instances, so they stay usable unless a
 * setter later assigns null.
 */
using System.Collections.Generic;
using BELLAREN.AppCommon.Commands;

namespace BELLAREN.Infrastructure.Commands.Options
{
    public class CommandsOptions
    {
        public CommandFileOptions File { get; set; } = new CommandFileOptions();

        public List<CommandConfiguration> Commands { get; set; } = new List<CommandConfiguration>();
    }
}
