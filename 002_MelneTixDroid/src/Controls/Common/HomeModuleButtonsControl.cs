/*
 * Builds the home screen's module buttons as a vertical stack of horizontal rows, each row holding
 * two buttons. The constructor stores the permission Guids and the view model, then CreateUI maps
 * each Guid to a button description through GetDtoForPermission. It inflates a button view for
 * each description and appends it to the last row, starting a new row when that row already holds
 * two. Managers get an extra Team button, whose count label is exposed to callers. A lone button
 * in the final row is paired with an empty weighted view, so it keeps half the width.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTix.Droid.Controls.Common
{
    public class HomeModuleButtonsControl : LinearLayout
    {
        /// <summary>
        /// Taken from the context's system service and used to inflate every button.
        /// </summary>
        LayoutInflater Inflater { get; set; }

        /// <summary>
        /// Holds the rows in the order they were added. LastLayout is always the newest one.
        /// </summary>
        List<LinearLayout> LLButtons { get; set; }

        List<Guid> ModulePermissions { get; set; }

        HomeViewModel ViewModel { get; set; }

        /// <summary>
        /// Set only when the Team button is added. For non-managers it stays null.
        /// </summary>
        public TextView TeamButtonCount { get; set; }

        public HomeModuleButtonsControl(Context context, List<Guid> modulePermissions, HomeViewModel viewModel) : base(context)
        {
            this.ModulePermissions = modulePermissions;
            LLButtons = new List<LinearLayout>();
            ViewModel = viewModel;
            Inflater = Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            CreateUI();
        }

        void CreateUI()
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Orientation = Orientation.Vertical;

            // Buttons follow the order of the permission list. Unknown Guids give null and are
            // skipped, so three known and two unknown ids give rows of 2 and 1.
            foreach (var permissionId in ModulePermissions)
            {
                var dto = GetDtoForPermission(permissionId, ViewModel);
                if (dto != null)
                {
                    var view = CreateModuleButton(dto);
                    AddModuleButton(view);
                }
            }

            // Team is added after the permission buttons, so it is always last. Three permission
            // buttons plus Team fill two rows exactly.
            if (ViewModel.CurrentUser.IsManager)
            {
                AddTeamModuleButton();
            }

            // Example: five buttons give rows of 2, 2 and 1, and the last row gets a placeholder
            // as its second child.
            if (LastLayout != null && LastLayout.ChildCount == 1)
            {
                AddPlaceHolderView();
            }
        }

        View CreateModuleButton(HomeModuleButtonDto dto)
        {
            // With no parent, the XML root's layout attributes are not applied, so the parameters
            // are set here. Weight 1 makes two buttons in a row share its width equally.
            var view = Inflater.Inflate(Resource.Layout.row_home_module, null);
            view.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
            {
                Weight = 1
            };

            var tvcount = view.FindViewById<TextView>(Resource.Id.tvCount);
            var image = view.FindViewById<ImageView>(Resource.Id.imgBtn);
            var title = view.FindViewById<TextView>(Resource.Id.tvTitle);
            // A zero count hides the badge, but its text is still set, so a caller that later
            // shows it sees a number.
            tvcount.Visibility = dto.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
            tvcount.Text = dto.Count.ToString();
            image.SetImageResource(dto.Image);
            title.Text = dto.Name;
            view.Click += (s, e) =>
            {
                dto.Click();
            };
            return view;
        }

        void AddModuleButton(View view)
        {
            // A new row is created when there are none or the last is full. It is added to
            // LLButtons before LastLayout is read, so the button lands in it.
            if (LastLayout == null || LastLayout.ChildCount == 2)
            {
                // A LinearLayout is horizontal by default, so the buttons in a row sit side by
                // side.
                var LL = new LinearLayout(Context)
                {
                    LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                };
                AddView(LL);
                LLButtons.Add(LL);
            }
            LastLayout.AddView(view);
        }

        void AddTeamModuleButton()
        {
            // Count 0 starts the badge hidden. Callers can update it through TeamButtonCount.
            var dtoTeam = new HomeModuleButtonDto
            {
                Count = 0,
                Name = "Team",
                Image = Resource.Drawable.icon_home_team,
                Click = () =>
                {
                    ViewModel.TeamRequestsCommand.Execute(null);
                }
            };
            var viewTeam = CreateModuleButton(dtoTeam);
            TeamButtonCount = viewTeam.FindViewById<TextView>(Resource.Id.tvCount);
            AddModuleButton(viewTeam);

        }

        void AddPlaceHolderView()
        {
            var view = new View(Context)
            {
                LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                {
                    Weight = 1
                }
            };
            LastLayout.AddView(view);
        }

        /// <summary>
        /// Null until the first row is added.
        /// </summary>
        LinearLayout LastLayout => LLButtons.LastOrDefault();

        /// <summary>
        /// Guid.ToString gives the lowercase hyphenated form, which is what the cases compare
        /// against. Each known id sets an icon, a title and a click that runs one view model
        /// command. Any other id returns null.
        /// </summary>
        public HomeModuleButtonDto GetDtoForPermission(Guid permissionId, HomeViewModel viewModel)
        {
            var dto = new HomeModuleButtonDto();
            switch (permissionId.ToString())
            {
                case "25b12d5f-e1bc-4761-ab89-1146cf2fd675":
                    dto.Image = Resource.Drawable.icon_home_motor;
                    dto.Name = "Invoice";
                    dto.Click = () =>
                    {
                        viewModel.InvoiceCommand.Execute(null);
                    };
                    break;
                case "b4f19707-7f0c-48f4-9ec4-35b82a6cccab":
                    dto.Image = Resource.Drawable.icon_home_tasks;
                    dto.Name = "Tasks";
                    dto.Click = () =>
                    {
                        viewModel.DailyTaskCommand.Execute(null);
                    };
                    break;
                case "5502ba60-a8c8-498f-a37d-457710c4e3c9":
                    dto.Image = Resource.Drawable.icon_home_sales;
                    dto.Name = "Sales";
                    dto.Click = () =>
                    {
                        viewModel.SalesCommand.Execute(null);
                    };
                    break;
                case "0ec75362-8f4c-470b-aff2-a3bb30bcf9c8":
                    dto.Image = Resource.Drawable.icon_home_investment;
                    dto.Name = "Expenses";
                    dto.Click = () =>
                    {
                        viewModel.ExpensesCommand.Execute(null);
                    };
                    break;
                case "729c8294-e0fa-4469-9214-c5c6412b00f2":
                    dto.Image = Resource.Drawable.icon_home_vehicle;
                    dto.Name = "Vehicles";
                    dto.Click = () =>
                    {
                        viewModel.VehiclesCommand.Execute(null);
                    };
                    break;
                case "6e1b87ff-e1fd-4bc6-8346-f8056bf3b69f":
                    dto.Image = Resource.Drawable.icon_home_attendence;
                    dto.Name = "Attendance";
                    dto.Click = () =>
                    {
                        viewModel.AttendanceCommand.Execute(null);
                    };
                    break;
                case "8023a276-e5ae-406f-8d61-feb8b2812111":
                    dto.Image = Resource.Drawable.icon_home_leaves;
                    dto.Name = "Leaves";
                    dto.Click = () =>
                    {
                        viewModel.LeavesCommand.Execute(null);
                    };
                    break;
                case "6a778c1f-cde8-4ccd-86b4-87287fbdb803":
                    dto.Image = Resource.Drawable.icon_home_buyer;
                    dto.Name = "Buyer";
                    dto.Click = () =>
                    {
                        viewModel.BuyersCommand.Execute(null);
                    };
                    break;
                case "6de54ef8-2e9f-42f7-b8d1-9829dc472f3b":
                    dto.Image = Resource.Drawable.icon_sales_report;
                    dto.Name = "Sales Report";
                    dto.Click = () =>
                    {
                        viewModel.SalesReportCommand.Execute(null);
                    };
                    break;
                case "f9e18bdf-2ff2-4d16-9145-f7ac6309c3d6":
                    dto.Image = Resource.Drawable.icon_home_users;
                    dto.Name = "Users";
                    dto.Click = () =>
                    {
                        viewModel.UsersCommand.Execute(null);
                    };
                    break;

                default:
                    dto = null;
                    break;
            }
            return dto;
        }


    }

    /// <summary>
    /// Describes one button: Image is a drawable resource id, Count controls the badge, and Click
    /// runs on tap.
    /// </summary>
    public class HomeModuleButtonDto
    {
        public Action Click { get; set; }

        public int Count { get; set; }

        public int Image { get; set; }

        public string Name { get; set; }
    }
}
