/*
 * Holds two ADInputChannel settings, A with ID 0 and B with ID 1, both starting at a MaxValue of
 * 12.5, and Clone copies them.
 */
using System;

namespace Garlario.CID.API.Shared.Configuration
{
  [Serializable]
  public class ADConfiguration : ICloneable
  {
    private ADInputChannel adInputChannelA;
    private ADInputChannel adInputChannelB;

    public ADConfiguration()
    {
      adInputChannelA = new ADInputChannel(0, 12.5);
      adInputChannelB = new ADInputChannel(1, 12.5);
    }

    public ADInputChannel ADInputChannelA
    {
      get => adInputChannelA;
      set => adInputChannelA = value;
    }

    public ADInputChannel ADInputChannelB
    {
      get => adInputChannelB;
      set => adInputChannelB = value;
    }

    public object Clone()
    {
      var adConfiguration = (ADConfiguration)MemberwiseClone();
      // MemberwiseClone would leave the copy sharing the channel objects, so both are rebuilt from
      // ID and MaxValue; a null channel throws here.
      adConfiguration.ADInputChannelA = new ADInputChannel(adInputChannelA.ID, adInputChannelA.MaxValue);
      adConfiguration.ADInputChannelB = new ADInputChannel(adInputChannelB.ID, adInputChannelB.MaxValue);
      return adConfiguration;
    }
  }
}
