/*
 * Adds SD card figures to ServerPhoneMemory: remainders as strings, use percents as ints, and a
 * hasSDCard2 flag, none with notification.
 */
using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
   public  class PhoneMemory:ServerPhoneMemory 
    {
       public int totalRomUsePercent { get; set; }

       public string sdCardMemoryRemainder { get; set; }
       public int sdCardMemoryUsePercent { get; set; }

       public string  sdCard2MemoryRemainder{ get; set; }
       public int sdCard2MemoryUsePercent { get; set; }
       public bool hasSDCard2 { get; set; }
    }
}
