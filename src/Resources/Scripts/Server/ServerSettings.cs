/*
 * Holds the HTTP OK status code and the server base URL, which comes from GAME_SERVER_URL when
 * that is set and from a built-in default otherwise.
 */
namespace Resources.Scripts.Server
{
    public class ServerSettings
    {
        public static long HTTP_OK = 200;
        
        public static readonly string SERVER_URL =
            System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://game-server.example:8080";
    }
}
