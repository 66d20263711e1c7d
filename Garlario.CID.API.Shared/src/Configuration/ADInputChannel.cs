/*
 * Serializable pair of an integer ID and a double MaxValue; the parameterless constructor leaves
 * both at zero.
 */
using System;

namespace Garlario.CID.API.Shared.Configuration
{
  [Serializable]
  public class ADInputChannel
  {
    public ADInputChannel()
    {
    }

    public ADInputChannel(int inputID, double maxValue)
    {
      ID = inputID;
      MaxValue = maxValue;
    }

    public int ID { get; set; }

    public double MaxValue { get; set; }
  }
}
