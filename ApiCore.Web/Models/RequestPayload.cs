/*
 * Wraps a value of any type under a single Payload property.
 */
namespace ApiCore.Web.Models;

public class RequestPayload<T>
{
    public T Payload { get; set; }
}
