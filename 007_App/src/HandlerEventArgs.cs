using System;

namespace App
{
    public class HandlerEventArgs : EventArgs
    {
    }

    public delegate void TabChangeHandler(object sender, HandlerEventArgs e);
}
