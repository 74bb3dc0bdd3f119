/*
 * Shows an article's comments in a list and lets a logged-in user post top-level comments or
 * replies through a popup prompt. Load binds a fresh VMComments for the article and hands
 * AddComment to the app bar. Reply buttons and double-taps act on the VMComment bound to the
 * tapped element. Both posting paths go through CreateAndShowInputPrompt, which checks login and
 * raises IsAddCommentDialogVisible while the prompt is open.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Coding4Fun.Toolkit.Controls;
using Microsoft.Phone.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;
using EvlaBex.Base.Platform;

namespace EvlaBex.Phone.Controls
{
	public partial class CommentsControl : UserControl
	{
		private VMComments _ViewModel;

		public bool IsAddCommentDialogVisible { get; private set; }

		public CommentsControl()
		{
			this.InitializeComponent();
		}

		public void Load(ArticleEntry e)
		{
			// Runs before the new view model is bound, so it scrolls the items left from any
			// earlier load.
			ScrollToTop();

			_ViewModel = new VMComments();
			_ViewModel.Load(e.Id);
			this.DataContext = _ViewModel;

			// Each Load replaces this shared action, so the app bar posts to the most recently
			// loaded view model.
			AppBarHelper.AddCommentAction = AddComment;
		}

		private void AddComment()
		{
			CreateAndShowInputPrompt("Add Comment", "", comment => _ViewModel.AddComment(comment, null));
		}

		private void ScrollToTop()
		{
			if (lb.Items.Count > 0)
			{
				var firstItem = lb.Items[0];

				if (null != firstItem)
					lb.ScrollIntoView(firstItem);
			}
		}

		private void Comment_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			System.Windows.FrameworkElement control = sender as System.Windows.FrameworkElement;
			VMComment vm = control.DataContext as VMComment;

			if (null == vm)
				return;

			vm.IsRepliesVisible = !vm.IsRepliesVisible;
		}

		private void Reply_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Button button = sender as Button;
			VMComment vm = button.DataContext as VMComment;

			// Passing the parent comment id makes a reply, while AddComment passes null for a
			// top-level comment.
			CreateAndShowInputPrompt("Add Reply", string.Format("Reply to {0}'s comment.", vm.UserName), comment =>
			{
				_ViewModel.AddComment(comment, vm.CommentId);
			});
		}


		private void CreateAndShowInputPrompt(string title, string subTitle, System.Action<string> onSuccess)
		{
			if (!API.IsLoggedIn)
			{
				Factory.UI.ShowMessage("You must be logged in to post. You can log in from the Application Bar below.");
				return;
			}

			var backgroundColor = ThemeManager.Background;
			// Color is a struct, so only this local copy gets alpha 200 of 255, giving a partly
			// transparent overlay.
			backgroundColor.A = 200;

			InputPrompt popUp = new InputPrompt
			{
				Title = title,
				Message = subTitle,
				MessageTextWrapping = System.Windows.TextWrapping.Wrap,
				Background = new System.Windows.Media.SolidColorBrush(ThemeManager.Background),
				Foreground = new System.Windows.Media.SolidColorBrush(ThemeManager.Foreground),
				Overlay = new System.Windows.Media.SolidColorBrush(backgroundColor),
				IsCancelVisible = true,
				InputScope = new InputScope
				{
					Names = { new InputScopeName { NameValue = InputScopeNameValue.Chat } }
				},
			};

			popUp.Completed += (s, e) =>
			{
				// Cleared on every result, including cancel, but onSuccess runs only on Ok.
				this.IsAddCommentDialogVisible = false;
				if (e.PopUpResult == PopUpResult.Ok)
				{
					onSuccess(e.Result);
				}
			};

			this.IsAddCommentDialogVisible = true;
			popUp.Show();
		}
	}
}
