/*
 * Fills placeholders in a command's route template with values read by reflection from the
 * command's own public properties. TransformRouteTemplate finds placeholders with a pattern from
 * the string table, takes capture group 1 as the property name and replaces each match in turn.
 */
using System;
using System.Text.RegularExpressions;
using BELLAREN.Infrastructure.Commands;

internal class CommandRouteTemplateStrategy : ICommandRouteTemplateStrategy
{
    public string Render(string template, ICommandDto command)
    {
        return TransformRouteTemplate(template, command,
            (name) => command.GetType().GetProperty(name)?.GetValue(command));
    }

    string TransformRouteTemplate(string routTemplate, ICommandDto command, Func<string, object> getVariableValue)
    {
        var resultTemplate = routTemplate;
        var templateVariablePattern = StringTable.GetString(27055);
        var templateVariables = Regex.Matches(routTemplate, templateVariablePattern);
        if (templateVariables.Count > 0)
        {
            foreach (Match templMatch in templateVariables)
            {
                var key = templMatch.Groups[1].Value;
                // A missing property or a null value gives null, so that placeholder stays in the
                // result unchanged.
                var replacement = getVariableValue(key);
                if (replacement != null)
                {
                    resultTemplate = Regex.Replace(resultTemplate, templMatch.Value, replacement.ToString());
                }
            }
        }

        return resultTemplate;
    }
}
