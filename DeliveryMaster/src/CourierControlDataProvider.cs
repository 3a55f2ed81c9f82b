/*
 * Manages couriers, their cars and car types through the ModelContainer inherited from the base
 * provider. Every generic method picks its entity set by comparing typeof(T) with concrete entity
 * types. Add stores a placeholder courier, then saves a second time to set its login from the ID.
 * GetRange copies the base result into FilteredCouriers for binding. Save blocks persisting while
 * any added or modified courier shares a non-empty login with another courier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects.DataClasses;

using DeliveryMaster.DataModel;
using System.Collections.ObjectModel;
using System.Data.Objects;
using System.Data;
using System.Windows;

namespace DeliveryMaster
{
    class CourierControlDataProvider : ControlDataProviderBase
    {
        private List<Courier> filteredCouriers;
        public List<Courier> FilteredCouriers
        {
            get { return filteredCouriers; }
            set
            {
                filteredCouriers = value;
                // Only assigning the property raises the notification; GetRange changes the list
                // in place with Clear and Add, which does not raise it.
                RaisePropertyChanged("FilteredCouriers");
            }
        }

        public CourierControlDataProvider()
            : base()
        {
            filteredCouriers = new List<Courier>();
        }

        public override void Add<T>()
        {
            if (typeof(T) == typeof(Courier))
            {
                ObservableCollection<Courier> dstCollection = GetObservableCollection<Courier>(ModelContainer.Couriers);
                // The name number counts existing couriers whose name contains "New Courier", so
                // with two such couriers the new one is "New Courier 3". The count is taken before
                // this courier is added.
                Courier c = new Courier()
                {
                    CourierName = "New Courier " + (ModelContainer.Couriers.Where(cc => cc.CourierName.IndexOf("New Courier") != -1).Count() + 1),
                    CourierNickName = "",
                    Passport = "",
                    CompanyWorker = true,
                    Address = "",
                    DriverLicense = "",
                    Availability = true,
                    Archive = false,
                    StartWork = DateTime.Now,
                    EndWork = DateTime.Now.AddYears(1),
                    CarID = 0,
                    Login = "",
                    Passwd = ""

                };

                // The courier is also put into the observable collection, if one is returned, so
                // bound views show it.
                if (dstCollection != null)
                {
                    dstCollection.Add(c);
                }

                ModelContainer.Couriers.AddObject(c);
                // This first Save succeeds despite other blank logins because Save skips empty
                // logins. The login is only built after it, from c.ID.
                Save();

                // Login and password are the selected branch followed by the ID padded to two
                // digits, so branch "B" and ID 7 give "B07".
                c.Login = c.Passwd = Properties.Settings.Default.SelectedBranch + string.Format("{0:D2}", c.ID);

                // If this login already belongs to another courier, Save reports failure and
                // nothing pending is written.
                Save();
            }
        }

        public override void AddTo<T, G>(T dstEntry, G srcEntry)
        {
            if (typeof(T) == typeof(Courier))
            {
                ObservableCollection<EntityObject> dstCollection = GetObservableCollection<EntityObject>((dstEntry as Courier).ExtendedProjects);

                if (typeof(G) == typeof(Car))
                {
                    // January 1 of the current year, used as both the test and insurance validity
                    // dates of a new car.
                    DateTime curDate = new DateTime(DateTime.Now.Year, 1, 1);

                    // A null srcEntry creates a placeholder car of type 1, named with the same
                    // counter scheme as couriers; otherwise the given Car is linked.
                    Car car = srcEntry == null ? car = new Car()
                    {
                        CarTypeID = 1,
                        CarName = "New Car " + (ModelContainer.Cars.Where(_c => _c.CarName.IndexOf("New Car") != -1).Count() + 1),
                        CarRegNum = "",
                        Color = "",
                        ManufYear = "",
                        ValidTest = curDate,
                        ValidInsurance = curDate,
                        InsuranceNum = "",
                        Availability = false,
                        Archive = false

                    }
                    : srcEntry as Car;


                    (dstEntry as Courier).Cars.Add(car);
                }
            }

            // Save runs even when T is not Courier and nothing was changed.
            Save();
        }

        public override void Delete<T>(T entry)
        {
            throw new NotImplementedException();
        }

        public override T Get<T>(int itemID)
        {
            if (typeof(T) == typeof(Courier))
            {
                // First throws when no row has this ID.
                return ModelContainer.Couriers.Where(c => c.ID == itemID).First() as T;
            }
            else if (typeof(T) == typeof(Car))
            {
                return ModelContainer.Cars.Where(c => c.ID == itemID).First() as T;
            }
            else if (typeof(T) == typeof(CarType))
            {
                return ModelContainer.CarTypes.Where(c => c.ID == itemID).First() as T;
            }

            // Any other type reaches this throw.
            throw new NotImplementedException();
        }

        public override IEnumerable<T> GetList<T>()
        {
            if (typeof(T) == typeof(Courier))
            {
                return ModelContainer.Couriers.ToList<Courier>() as IEnumerable<T>;
            }
            else if (typeof(T) == typeof(Car))
            {
                return ModelContainer.Cars.ToList<Car>() as IEnumerable<T>;
            }
            else if (typeof(T) == typeof(CarType))
            {
                // An empty CarTypes table is seeded with IDs 1 and 2, so the CarTypeID 1 used for
                // new cars has a matching type.
                if (ModelContainer.CarTypes.Count() == 0)
                {
                    ModelContainer.CarTypes.AddObject(new CarType { ID = 1, Name = "4 wheel" });
                    ModelContainer.CarTypes.AddObject(new CarType { ID = 2, Name = "2 wheel" });
                    Save();
                }

                return ModelContainer.CarTypes.ToList<CarType>() as IEnumerable<T>;
            }

            throw new NotImplementedException();
        }

        public override IEnumerable<T> GetRange<T>(object lowerBound, object upperBound)
        {
            IEnumerable<T> ret = base.GetRange<T>(lowerBound, upperBound);

            // FilteredCouriers is rebuilt from the base result; for a T other than Courier each
            // entry becomes null.
            filteredCouriers.Clear();

            ret.ToList<T>().ForEach(cc => filteredCouriers.Add(cc as Courier));

            return ret;
        }

        public override long GetCount<T>()
        {
            throw new NotImplementedException();
        }

        public override void DeleteFrom<T, G>(T srcEntry, G dstEntry)
        {
            
        }

        public override void Save()
        {
            // Only added or modified Courier entities are checked; relationship entries are
            // skipped.
            foreach (Courier cc in ModelContainer.ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Modified).Where(e => !e.IsRelationship).Select(e => e.Entity).OfType<Courier>())
            {
                if (cc.Login != "")
                {
                    // A match on another ID ends Save after calling the failure handler, so
                    // base.Save is skipped for every pending change.
                    if (ModelContainer.Couriers.Where(c => c.Login == cc.Login && cc.ID != c.ID).Count() > 0)
                    {
                        OnSaveFailedWarpper();
                        return;
                    }
                }
            }

            base.Save();
        }
    }
}
