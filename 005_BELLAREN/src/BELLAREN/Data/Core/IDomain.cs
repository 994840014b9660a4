/*
 * Base contract for the domain types the repositories handle: a DateTime DataUtworzenia and a
 * string IdPodmiotWlascicielBiznesowy.
 */
namespace BELLAREN.Data.Core;

using System;

public interface IDomain
{
    DateTime DataUtworzenia { get; }

    string IdPodmiotWlascicielBiznesowy { get; }
}
