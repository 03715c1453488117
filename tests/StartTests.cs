using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MateOn.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormOpensOnTheLoginPanel()
        {
            MainForm form = new MainForm();
            Assert.IsType<LoginPanel>(form.Controls[0]);
        }
    }
}
