/*
 * Creates, links and unlinks clients, projects and recipients for the Clients tab, and saves the
 * shared model container after each change. The screen shows observable collections made from the
 * entity collections, not the entity collections themselves. So each link or unlink is repeated in
 * the collection that GetObservableCollection finds, when there is one. A client linked as a
 * recipient is represented by its own Recipient persona, which is made on first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using DeliveryMaster.DataModel;

namespace DeliveryMaster
{
    /// <summary>
    /// Data of the Clients tab: clients, their projects, and the recipients (clients' recipient
    /// personas) linked to a client or a project. Searching and paging come from DataProviderBase.
    /// </summary>
    class ClientControlDataProvider : ControlDataProviderBase
    {
        public override void Add<T>()
        {
            if (CompareTypes<T, Client>())
            {
                Client c = new Client()
                {
                    ClientName = "New Client " + (ModelContainer.Clients.Where(cc => cc.ClientName.IndexOf("New Client") != -1).Count() + 1),
                    ClientNum = (ModelContainer.Clients.Select(cc => (int?)cc.ClientNum).Max() ?? 0) + 1,
                    ClientTypeID = 1,
                    ContactPerson = "",
                    Mobile = "",
                    Telephone = "",
                    City = "",
                    Street = "",
                    IndexCode = "",
                    Fax = "",
                    Email = "",
                    Comments = "",
                    IsVisible = true
                };
                ModelContainer.Clients.AddObject(c);
                Save();
            }
        }

        public override void AddTo<T, G>(T dstEntry, G srcEntry)
        {
            if (CompareTypes<T, Client>() && CompareTypes<G, Project>())
            {
                Client client = dstEntry as Client;
                Project project = new Project() { ProjectName = "New Project", Confirmation = false, Valid = true };
                client.Projects.Add(project);
                Save();
                // ExtendedProjects holds both projects and recipients as EntityObject, so the new
                // project and linked recipients appear in the same shown collection.
                Show(GetObservableCollection<EntityObject>(client.ExtendedProjects), project);
            }
            else if (CompareTypes<T, Client>() && CompareTypes<G, Client>())
            {
                Client client = dstEntry as Client;
                Recipient recipient = RecipientOf(srcEntry as Client);
                if (!client.Recipients.Contains(recipient))
                {
                    client.Recipients.Add(recipient);
                }
                Save();
                Show(GetObservableCollection<EntityObject>(client.ExtendedProjects), recipient);
            }
            else if (CompareTypes<T, Project>() && (CompareTypes<G, Client>() || CompareTypes<G, Recipient>()))
            {
                Project project = dstEntry as Project;
                // A client source is first turned into its recipient persona, so a project's
                // Recipients only ever receive Recipient entities.
                Recipient recipient = srcEntry is Client ? RecipientOf(srcEntry as Client) : srcEntry as Recipient;
                if (!project.Recipients.Contains(recipient))
                {
                    project.Recipients.Add(recipient);
                }
                Save();
                Show(GetObservableCollection<Recipient>(project.Recipients), recipient);
            }
        }

        /// <summary>The client's recipient persona, made when the client has none yet.</summary>
        private Recipient RecipientOf(Client client)
        {
            // The new persona is attached through the client's navigation property, so the
            // caller's following Save stores it together with the link.
            if (client.Recipient == null)
            {
                client.Recipient = new Recipient() { Confirmation = false, Valid = true };
            }
            return client.Recipient;
        }

        /// <summary>
        /// Adds the item only when the screen has a collection for the source and does not list the
        /// item yet, so repeated links never show a duplicate row.
        /// </summary>
        private static void Show<E>(ObservableCollection<E> shown, E item) where E : class
        {
            if (shown != null && !shown.Contains(item))
            {
                shown.Add(item);
            }
        }

        public override void Delete<T>(T entry)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes only the link between a recipient and a client or project, not the recipient
        /// itself. A destination that is not a Recipient, or any other type pair, does nothing.
        /// </summary>
        public override void DeleteFrom<T, G>(T srcEntry, G dstEntry)
        {
            Recipient recipient = dstEntry as Recipient;
            if (CompareTypes<T, Client>() && recipient != null)
            {
                Client client = srcEntry as Client;
                client.Recipients.Remove(recipient);
                ObservableCollection<EntityObject> shown = GetObservableCollection<EntityObject>(client.ExtendedProjects);
                if (shown != null)
                {
                    shown.Remove(recipient);
                }
                Save();
            }
            else if (CompareTypes<T, Project>() && recipient != null)
            {
                Project project = srcEntry as Project;
                project.Recipients.Remove(recipient);
                ObservableCollection<Recipient> shown = GetObservableCollection<Recipient>(project.Recipients);
                if (shown != null)
                {
                    shown.Remove(recipient);
                }
                Save();
            }
        }

        public override IEnumerable<T> GetList<T>()
        {
            if (CompareTypes<T, ClientType>())
            {
                // Only client types are listed, sorted by ID; any other type gets null.
                return ModelContainer.ClientTypes.OrderBy(t => t.ID).ToList() as IEnumerable<T>;
            }
            return null;
        }

        public override long GetCount<T>()
        {
            if (CompareTypes<T, Client>())
            {
                // Counts visible clients only; other types fall back to the base count of the
                // whole entity set.
                return ModelContainer.Clients.Where(c => c.IsVisible == true).Count();
            }
            return base.GetCount<T>();
        }
    }
}
