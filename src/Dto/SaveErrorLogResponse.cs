/*
 * An empty response type, so deserializing JSON into it keeps no fields.
 */
using Newtonsoft.Json;

namespace cspMiddleware.Dto
{
    public class SaveErrorLogResponse
    {
        
    }

}
