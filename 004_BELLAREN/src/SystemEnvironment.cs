/*
 * Implements ISystemEnvironment by forwarding each call to System.Environment, through one shared
 * static instance.
 */
using System;
using System.Collections;
using BELLAREN.Infrastructure;

internal class SystemEnvironment : ISystemEnvironment
{
    private static readonly SystemEnvironment instance = new SystemEnvironment();

    public static SystemEnvironment Instance
    {
        get { return instance; }
    }

    public string GetEnvironmentVariable(string variable)
    {
        return Environment.GetEnvironmentVariable(variable);
    }

    public string[] GetCommandLineArgs()
    {
        return Environment.GetCommandLineArgs();
    }

    public IDictionary GetEnvironmentVariables(EnvironmentVarTarget target)
    {
        // The cast converts by numeric value, so each EnvironmentVarTarget member must have the
        // same number as the EnvironmentVariableTarget member it stands for.
        return Environment.GetEnvironmentVariables((EnvironmentVariableTarget)target);
    }
}
