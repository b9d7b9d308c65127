/*
 * Reports its width from the inherited LastVisibleWidth and its height from FirstVisibleHeight;
 * the constructor adds no setup of its own.
 */
namespace App
{
    public class DefaultLimits : ConfigurableNode
    {
        public DefaultLimits()
        {
        }

        public override int Width
        {
            get
            {
                return LastVisibleWidth;
            }
        }

        public override int Height
        {
            get
            {
                return FirstVisibleHeight;
            }
        }
    }
}
