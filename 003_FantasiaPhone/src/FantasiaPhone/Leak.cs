/*
 * Each instance allocates a 40 MiB byte array and holds it for its lifetime.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    public class Leak
    {
        private byte[] leak;
        public Leak()
        {
            leak = new byte[1024*1024*40];
        }
    }
}
