/*
 * Console entry point that opens a zip archive, using the third argument as its password or an
 * empty one, then prints whether it opened and what extracting every entry into the output folder
 * returned. OnErr is set before the archive is constructed, so messages reported while opening can
 * reach the console.
 */
using System;

namespace Unzip {
    //解压示例: Unzip ARCHIVE OUTDIR [PASSWORD]
    public static class Program {
        public static void Main(string[] args) {
            if (args.Length < 2) {
                Console.WriteLine("usage: Unzip ARCHIVE OUTDIR [PASSWORD]");
                return;
            }
            //打印每个异常信息
            Packer.Zip.OnErr = Console.WriteLine;
            using (Packer.Zip TheZip = new Packer.Zip(args[0], args.Length > 2 ? args[2] : "")) {
                Console.WriteLine("isOpen: " + TheZip.isOpen);
                Console.WriteLine("ExtractAllTo: " + TheZip.ExtractAllTo(args[1]));
            }
        }
    }
}
