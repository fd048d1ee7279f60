/*
 * Declares one Boolean method that takes a BaseService, named for event registration.
 */
using System;

namespace NorbeVex.Services
{
    public interface IServiceEventHandlers
    {
        Boolean RegisterForEvents(BaseService service);
    }
}
