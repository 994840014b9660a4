/*
 * Lets an implementer receive an HTTP context to use as its parent.
 */
using BELLAREN.Infrastructure;

namespace BELLAREN.AppCommon.Commands;

public interface IHttpContextParentInitialize
{
    void SetParent(IHttpContext context);
}
