using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public class ResumePlayFailure : GtSerializable
  {
    /// <summary>
    /// The limit is 32 plus one. The title is the only field written.
    /// </summary>
    private const short GAME_TITLE_MAX_LENGTH = 32 + 1;
    public string gameTitle { get; set; }
    public ResumePlayFailure()
    {
      gameTitle = string.Empty;
    }

    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<string>(() => gameTitle, StringType.NARROW, GAME_TITLE_MAX_LENGTH);
    }
  }
}
