/*
 * Holds the full text of one file under a unique name, with an integer Id that LiteDB uses as the
 * document key by convention.
 */
using LiteDB;

namespace WelmeTia.Devices.EvteRia.Repository
{
    public class ETF_ETFX_File
    {
        public int Id { get; set; }

        public string UniqueFileName { get; set; } = string.Empty;
        public string TextOfTheFile { get; set; } = string.Empty;
    }
}
