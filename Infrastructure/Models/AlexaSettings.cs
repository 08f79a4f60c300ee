/*
 * A single Alexa on/off flag, off unless set otherwise.
 */
namespace Infrastructure.Models
{
    public class AlexaSettings
    {
        public bool Enabled { get; set; } = false;
    }
}
