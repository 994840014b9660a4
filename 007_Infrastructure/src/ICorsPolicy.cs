/*
 * Exposes allowed CORS methods, headers and origins as plain string arrays.
 */
using System;

internal interface ICorsPolicy
{
	string[] Methods { get; }
	String[] Headers { get; }
	String[] Origins { get; }
}
