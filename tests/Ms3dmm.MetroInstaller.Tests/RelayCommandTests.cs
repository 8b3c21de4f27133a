/*
 * Checks RelayCommand through ICommand. Without a predicate, CanExecute is true. A null action
 * gives false. Execute runs the action once. The generic form passes the command parameter to both
 * delegates.
 */
using System.Windows.Input;
using Xunit;

namespace Ms3dmm.MetroInstaller.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void RelayCommandAsksItsCanExecuteAndRunsItsAction()
        {
            var runs = 0;
            ICommand always = new RelayCommand(() => runs++);
            ICommand never = new RelayCommand(() => runs++, () => false);
            Assert.True(always.CanExecute(null));
            Assert.False(never.CanExecute(null));
            Assert.False(((ICommand)new RelayCommand(null)).CanExecute(null));

            always.Execute(null);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void GenericRelayCommandPassesItsParameter()
        {
            string received = null;
            ICommand command = new RelayCommand<string>(parameter => received = parameter, parameter => parameter == "yes");
            Assert.True(command.CanExecute("yes"));
            Assert.False(command.CanExecute("no"));
            // Without a predicate the generic command accepts even a null parameter.
            Assert.True(((ICommand)new RelayCommand<string>(parameter => { })).CanExecute(null));

            command.Execute("yes");
            Assert.Equal("yes", received);
        }
    }
}
