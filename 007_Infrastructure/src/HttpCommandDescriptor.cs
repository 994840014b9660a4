/*
 * Immutable description of one HTTP command: route, command and handler types, optional size
 * limit.
 */
using System;

internal record HttpCommandDescriptor(string Route, Type CommandType, Type HandlerType, long? SizeLimit);
