using System;
using System.Collections.Generic;
using System.Linq;
using GUIEx;
using Logic;
using Contract = Logic.Contract;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Contracts and the day through the host's in-game scene, as the player plays them: the freight
/// market, a truck's arrival, the day's end with its pay, cancelling and a countdown running out,
/// debts; then the rules they rest on. Offers are drawn from the date, so each game here asks for
/// two containers an offer, a day of storage and 20 seconds a container at the truck stop.
/// </summary>
[Collection("Loca")]
public class ContractsTests : IDisposable {
    IGameInterface game;

    public void Dispose() {
        End();
    }

    // ---- jobs ----

    [Fact]
    public void Market_TickedOffersAccepted_BecomeActiveContracts() {
        NewGame();
        OpenMarket();
        Assert.Equal(3, Offers().Count());
        Assert.False(Button("Accept").Enabled);
        TickOffer();
        TickOffer();
        // Two offers of two fill the truck's four places on their day: the third can't be ticked.
        Assert.False(Offers().Single(c => c.State == "off").Enabled);
        Click(Button("Accept"));

        Assert.Equal(2, game.ActiveContracts.Count);
        Assert.Single(game.AvailableContracts);
        Click(Button("Contracts"));
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Window" && c.Text == "Active contracts");
        foreach (Contract contract in game.ActiveContracts)
            Assert.Contains(GUIRecorder.Controls, c => c.Text == contract.ID.ToString());
        Assert.Empty(Failures);
    }

    [Fact]
    public void Market_AfterAccept_OffersLeftAreCheckedAgainstTheActiveContractOnce() {
        NewGame();
        OpenMarket();
        TickOffer();
        Click(Button("Accept"));
        // Again, from the buildings rollout.
        Click(Toggle("Buildings"));
        EngineLoop.Run(20);    // the rollout slides open in 0.4 s
        Click(c => c.Image == "icon_administration" && c.Text != "Administration");
        Assert.True(Drawn(c => c.Kind == "Window" && c.Text == "Freight market"));
        GUIRecord offer = Offers().First();
        Click(offer);
        Click(offer);

        // Two of the truck's four places are taken: both offers left still fit.
        Assert.All(game.AvailableContracts, o => Assert.True(o.CanAccept));
        Assert.All(Offers(), o => Assert.True(o.Enabled));
        Assert.Empty(Failures);
    }

    [Fact]
    public void Arrival_TruckBringsTheContainers_NextDayWaitsForTheTask() {
        NewGame();
        Accept(1);
        Contract contract = game.ActiveContracts[0];
        NextDay();
        Assert.True(Drawn(c => c.Text == "Truck is on its way to the truck stop."));
        StreetTransport truck = Find<StreetTransport>();
        RunUntil(() => truck.HasArrived);
        EngineLoop.Step();

        Assert.True(Drawn(c => c.Text == "Truck has arrived at the truck stop."));
        QueueHolder queue = truck.GetComponentInChildren<QueueHolder>();
        Assert.Equal(2, queue.Count);
        Assert.All(contract.GetContainerList(), ci => Assert.True(queue.Contains(ci)));
        Assert.True(Drawn(c => c.Kind == "Label" && c.Text == "Unload 20 ft container from Truck: 0 / 2"));
        GUIRecord nextDay = Button("Next day");
        Assert.False(nextDay.Enabled);
        Assert.Equal("Some of today's tasks are not finished.", nextDay.Tooltip);
        Assert.Empty(Failures);
    }

    [Fact]
    public void DayEnd_ContractFinished_IsPaidWithItsConditionBonus() {
        NewGame();
        StreetTransport truck = Arrived(1);
        Contract contract = game.ActiveContracts[0];
        QueueHolder queue = truck.GetComponentInChildren<QueueHolder>();
        foreach (ContainerObject box in Boxes()) Release(box, Stack(Storage.Type.TruckStop));
        RunUntil(() => game.DayState == Main.DayState.Ok);
        Assert.True(Drawn(c => c.Text == "All of today's tasks are done."));
        Assert.True(Drawn(c => c.Text == "Truck is leaving: Truck stop."));

        NextDay();
        RunUntil(() => truck.HasArrived);
        foreach (ContainerObject box in Boxes()) Release(box, queue);
        RunUntil(() => game.DayState == Main.DayState.Ok);
        int bonus = Mathf.FloorToInt(0.15f * contract.Money);
        List<string> finance = NextDay();

        Assert.Equal(Money(contract.Money), After(finance, contract.FinanceText));
        Assert.Equal(Money(bonus), After(finance, "Container condition bonus (100%)"));
        // Three day ends, each taking the vehicles' daily costs.
        Assert.Equal(Money(500000 + contract.Money + bonus - 3 * game.VehicleCosts), game.Cash.text);
        Assert.Empty(game.ActiveContracts);
        Assert.Empty(Failures);
    }

    [Fact]
    public void Cancel_AsksThenFines_AndAnExpiredCountdownFailsTheOther() {
        // 8 s a container: the other's 16 s run out some 9 s after its truck has come.
        NewGame(() => Find<GameConfig>().countdownSettings[0].secondsPerContainer = 8f);
        StreetTransport truck = Arrived(2);
        Contract[] accepted = game.ActiveContracts.ToArray();

        Click(Button("Contracts"));
        Click(c => c.Image == "btn_remove");
        Assert.True(Drawn(c => c.Text == "Cancel this contract? You will have to pay a fine."));
        int costs = game.VehicleCosts;
        Assert.Equal(Money(500000 - costs), game.Cash.text);
        Click(Button("Yes"));
        Contract cancelled = accepted.Single(c => !game.ActiveContracts.Contains(c));
        Contract other = game.ActiveContracts.Single();
        Assert.True(cancelled.GetFine() > 0);
        Assert.Equal(Money(500000 - costs - cancelled.GetFine()), game.Cash.text);

        string abort = LocaMgr.Format("Message.AbortTimer", other.ID, other.GetFine());
        RunUntil(() => Drawn(c => c.Text == abort));
        EngineLoop.Run(2);
        Assert.Equal(ContractResult.Failed, other.Result);
        Assert.True(Button("Next day").Enabled);
        Assert.True(truck.IsActive);
        List<string> finance = NextDay();

        Assert.Equal(Money(-other.GetFine()), After(finance, other.FinanceText));
        Assert.Equal(Money(500000 - 2 * costs - cancelled.GetFine() - other.GetFine()), game.Cash.text);
        Assert.False(truck.IsActive);
        Assert.Empty(Failures);
    }

    [Fact]
    public void PreciousCargo_Damaged_FailsTheContractWithItsFine() {
        NewGame(() => Find<ContractGenerator>().settings[0].preciousCargo = 1f);
        Accept(1);
        Contract contract = game.ActiveContracts[0];
        NextDay();
        QueueHolder queue = Find<StreetTransport>().GetComponentInChildren<QueueHolder>();
        Assert.Equal(2, queue.Count);
        contract.GetContainerList()[0].OnImpact(10f);
        EngineLoop.Run(2);

        Assert.True(Drawn(c => c.Text == LocaMgr.Format("Message.AbortDamage", contract.ID, contract.GetFine())));
        Assert.Equal(ContractResult.Failed, contract.Result);
        Assert.Equal(0, queue.Count);
        Assert.False(Drawn(c => c.Kind == "Label" && c.Text.StartsWith("Unload")));
        Assert.Equal(Money(-contract.GetFine()), After(NextDay(), contract.FinanceText));
        Assert.Empty(Failures);
    }

    [Fact]
    public void Debt_BelowZeroWarns_BelowTheLimitTheGameIsOver() {
        NewGame(() => Find<Main>().startCash = 1000);
        Accept(2);
        CancelFirst();
        RunUntil(() => Drawn(c => c.Kind == "Label" && c.Text.StartsWith("Your cash is below zero.")));
        Assert.StartsWith("Debt limit: $-", game.Cash.tooltip);
        Click(Button("Yes"));

        Find<GameConfig>().contractPayment.specialContractFine = 1000f;
        CancelFirst();
        RunUntil(() => Drawn(c => c.Kind == "Label" && c.Text == "Game over: your debts are too high."));
        Click(Button("Yes"));
        RunUntil(() => Find<MainMenu>() != null);
        Assert.Null(Find<Main>());
        Assert.Empty(Failures);
    }

    [Fact]
    public void Cancel_FreesTheContractsRoom_TheDaysLastOfferCanBeAccepted() {
        NewGame();
        Accept(2);
        CancelFirst();
        CancelFirst();
        OpenMarket();
        // The two had filled the truck's four places on their day.
        Assert.True(Offers().Single().Enabled);
        TickOffer();
        Click(Button("Accept"));
        Assert.Single(game.ActiveContracts);
        Assert.Empty(Failures);
    }

    [Fact]
    public void SortByTo_OrdersTheRowsByTheirEndDates_InTheMarketAndTheActiveContracts() {
        ContractSettings easy = null;
        // The first contract is stored seven days: it ends after any of the next day's offers.
        NewGame(() => {
            easy = Find<ContractGenerator>().settings[0];
            easy.minStorageDays = easy.maxStorageDays = 7;
        });
        Accept(1);
        easy.minContracts = easy.maxContracts = 6;
        easy.minStorageDays = 1;
        easy.maxStorageDays = 5;
        NextDay();
        OpenMarket();
        // The offer that ends last, ticked and sorted to the top; "To" takes it down.
        Contract last = game.AvailableContracts.OrderBy(c => c.End).Last();
        Click(Offers().ElementAt(game.AvailableContracts.OrderBy(c => c.ID).ToList().IndexOf(last)));
        Click(c => c.Kind == "Toggle" && c.Text == "" && c.Rect.height == 20f);
        Click(Toggle("To"));
        Assert.Equal(EndDates(game.AvailableContracts), Column("To"));
        Click(Button("Accept"));

        // The one accepted before starts a day earlier: "From" puts it first, "To" last.
        Click(Button("Contracts"));
        Click(Toggle("From"));
        Click(Toggle("To"));
        Assert.Equal(EndDates(game.ActiveContracts), Column("To"));
        Assert.Empty(Failures);
    }

    // ---- rules ----

    [Fact]
    public void DayState_TellsWhyTheDayCannotChange() {
        NewGame();
        StreetTransport truck = Arrived(1);
        ContainerObject[] boxes = Boxes();
        StackHolder stack = Stack(Storage.Type.TruckStop);

        boxes[0].Connect(null);
        Assert.Equal(Main.DayState.UnfinishedAndMisplaced, StateAfterStep());
        Release(boxes[0], stack);
        Assert.Equal(Main.DayState.UnfinishedTasks, StateAfterStep());
        Release(boxes[1], stack);
        Assert.Equal(Main.DayState.Ok, StateAfterStep());
        boxes[1].Connect(null);
        Assert.Equal(Main.DayState.ContainerMisplaced, StateAfterStep());
        EngineLoop.Step();
        Assert.Equal("Some containers are not in their place.", Button("Next day").Tooltip);
        Assert.False(Button("Next day").Enabled);
        Release(boxes[1], stack);
        Assert.Equal(Main.DayState.Ok, StateAfterStep());
        Assert.Empty(Failures);
    }

    [Fact]
    public void Payment_AddsStorageEarlyTimerAndPreciousBonuses_FineOnlyForSpecialContracts() {
        GameConfig config = Config(1f);
        // Three containers stored three days with a change of storage type, offered two days early.
        Assert.Equal(3016, Offer(3, 5, Storage.Type.TruckStop, 8, Storage.Type.Warehouse, 0f, false, 3).Money);
        Contract timed = Offer(2, 5, Storage.Type.TruckStop, 5, Storage.Type.TruckStop, 60f, false, 4);
        Assert.Equal(6300, timed.Money);
        Assert.Equal(7200, Offer(2, 5, Storage.Type.TruckStop, 5, Storage.Type.TruckStop, 0f, true, 4).Money);
        // Priced after its first day: no early bonus.
        Assert.Equal(1500, Offer(2, 5, Storage.Type.TruckStop, 5, Storage.Type.TruckStop, 0f, false, 6).Money);

        Assert.Equal(4095, timed.GetFine());
        Assert.Equal(0, Offer(2, 5, Storage.Type.TruckStop, 5, Storage.Type.TruckStop, 0f, false, 4).GetFine());
        Assert.Equal(6300 + 945, timed.RetrievePayment());
        // One container hit at 15 loses a tenth: the bonus follows the mean condition, 0.95.
        Assert.Equal(0.1f, timed.GetContainerList()[0].OnImpact(15f), 4);
        Assert.Equal(6300 + 897, timed.RetrievePayment());

        config.difficultySettings[1].moneyScale = 0.5f;
        Assert.Equal(3150, Offer(2, 5, Storage.Type.TruckStop, 5, Storage.Type.TruckStop, 60f, false, 4).Money);
    }

    [Fact]
    public void Difficulty_RisesWithFinishedContractsAndDays_DecaysWithoutContracts_StaysInRange() {
        TaskManager tasks = GameScene();
        Assert.Equal("Easy", tasks.Difficulty);
        tasks.OnDayEnd(Finished(10));    // -1 + 10 * 0.1 + 0.05
        Assert.Equal("Easy-Hard", tasks.Difficulty);
        tasks.OnDayEnd(Finished(0));     // no contracts: - 0.03
        Assert.Equal("Easy-Hard", tasks.Difficulty);
        tasks.OnDayEnd(Finished(0));
        Assert.Equal("Easy", tasks.Difficulty);
        tasks.OnDayEnd(Finished(40));    // clamped to 1
        Assert.Equal("Hard", tasks.Difficulty);
        tasks.OnDayEnd(Finished(0));
        Assert.Equal("Easy-Hard", tasks.Difficulty);
    }

    [Fact]
    public void Schedule_ChecksEachDaysQueuePlacesByTaskType() {
        GameScene();
        StorageSchedule schedule = new StorageSchedule();
        // The truck has four places; three arrive on day 5 and leave on day 7.
        Assert.True(schedule.Add(Offer(3, 5, Storage.Type.TruckStop, 7, Storage.Type.TruckStop, 0f, false, 4)));

        Assert.True(Checked(schedule, Offer(1, 5, Storage.Type.TruckStop, 6, Storage.Type.TruckStop, 0f, false, 4)).CanAccept);
        Contract tooMany = Checked(schedule, Offer(2, 5, Storage.Type.TruckStop, 6, Storage.Type.TruckStop, 0f, false, 4));
        Assert.False(tooMany.CanAccept);
        Assert.Equal("Not enough room in: Truck stop", tooMany.CheckResult.Trim());
        Assert.False(tooMany.IsTaskInvalid(1));
        // On day 7 the truck comes to fetch: no arrival fits in it that day.
        Assert.False(Checked(schedule, Offer(1, 7, Storage.Type.TruckStop, 8, Storage.Type.TruckStop, 0f, false, 4)).CanAccept);
        Assert.True(Checked(schedule, Offer(1, 6, Storage.Type.TruckStop, 7, Storage.Type.TruckStop, 0f, false, 4)).CanAccept);
        Contract noDepot = Checked(schedule, Offer(1, 6, Storage.Type.TrainDepot, 7, Storage.Type.TrainDepot, 0f, false, 4));
        Assert.Equal("Missing storage: Train depot", noDepot.CheckResult.Trim());
        // A contract's own tasks share the places: two arrivals of three on one day don't fit.
        Contract twice = Offer(3, 6, Storage.Type.TruckStop, 8, Storage.Type.TruckStop, 0f, false, 4, 3);
        Assert.False(Checked(schedule, twice).CanAccept);
        Assert.True(twice.IsTaskInvalid(1));
    }

    [Fact]
    public void Schedule_ATaskFittingItsTypesPlaces_LeavesTheOtherQueueFree() {
        GameScene();
        // The train depot bought with its second lane: two queues of two places.
        Storage depot = Storage.FindStorageOfType(Storage.Type.TrainDepot);
        depot.enabled = true;
        depot.QueueHolder[1].enabled = true;
        StorageSchedule schedule = new StorageSchedule();
        // Two arrivals of one on day 5: the second fills the first's queue.
        Assert.True(schedule.Add(Offer(1, 5, Storage.Type.TrainDepot, 7, Storage.Type.TrainDepot, 0f, false, 4, 2)));

        // The other queue is still free to fetch two on day 5.
        Assert.True(Checked(schedule, Offer(2, 4, Storage.Type.TrainDepot, 5, Storage.Type.TrainDepot, 0f, false, 4)).CanAccept);
    }

    [Fact]
    public void Countdown_StartsOnce_RunsOutOnce() {
        Arrival task = new Arrival(1, 5, Storage.Type.TruckStop, 90f);
        Assert.True(task.UpdateCountdown());
        Assert.Equal("1:30", task.Countdown);
        task.BeginCountdown();
        for (int i = 0; i < 730; i++) Assert.True(task.UpdateCountdown());    // 14.6 s
        Assert.Equal("1:15", task.Countdown);
        Assert.Equal(Color.green, task.CountdownColor);
        task.BeginCountdown();
        Assert.True(task.UpdateCountdown());
        Assert.Equal("1:15", task.Countdown);

        int expired = 0;
        for (int i = 0; i < 5000; i++) if (!task.UpdateCountdown()) expired++;
        Assert.Equal(1, expired);
        Assert.Equal("0:00", task.Countdown);
        Assert.Equal(Color.white, task.CountdownColor);

        Arrival untimed = new Arrival(1, 5, Storage.Type.TruckStop, 0f);
        untimed.BeginCountdown();
        Assert.True(untimed.UpdateCountdown());
        Assert.Equal(Color.white, untimed.CountdownColor);
    }

    // ---- the player's steps ----

    /// <summary>New Game from the menu, each offer two containers for a day, 20 s a container at the
    /// truck stop; setup changes the scene before its Start.</summary>
    void NewGame(Action setup = null) {
        Start();
        game = Play.NewGame(() => {
            ContractSettings easy = Find<ContractGenerator>().settings[0];
            easy.minContainer = easy.maxContainer = 2;
            easy.minStorageDays = easy.maxStorageDays = 1;
            Find<GameConfig>().countdownSettings = new[] {
                new GameConfig.CountdownSettings { storageType = Storage.Type.TruckStop, secondsPerContainer = 20f }
            };
            setup?.Invoke();
        });
    }

    void Accept(int offers) {
        AcceptOffers(offers);
        Assert.Equal(offers, game.ActiveContracts.Count);
    }

    /// <summary>The offers accepted and the next day begun, until their truck has brought their containers.</summary>
    StreetTransport Arrived(int offers) {
        Accept(offers);
        NextDay();
        StreetTransport truck = Find<StreetTransport>();
        RunUntil(() => truck.HasArrived);
        return truck;
    }

    void CancelFirst() {
        Click(Button("Contracts"));
        Click(c => c.Image == "btn_remove");
        Click(Button("Yes"));
    }

    /// <summary>Puts the container down on the holder's next free place, as a vehicle's release does.</summary>
    static void Release(ContainerObject box, StackHolder holder) {
        int x, y, z;
        Assert.True(holder.FindEmpty(out x, out y, out z));
        Vector3 position;
        Quaternion rotation;
        holder.GetWorldTransform(x, y, z, out position, out rotation);
        box.transform.position = position;
        box.transform.rotation = rotation;
        box.Connect(holder);
        Assert.Same(holder, box.StackHolder);
    }

    /// <summary>The contracts' end dates, earliest first.</summary>
    IEnumerable<string> EndDates(IEnumerable<Contract> contracts) {
        return contracts.OrderBy(c => c.End).Select(c => game.FormatDate(c.End));
    }

    /// <summary>The texts of a table's column, top down.</summary>
    static IEnumerable<string> Column(string header) {
        float x = Toggle(header).Rect.x;
        return GUIRecorder.Controls.Where(c => c.Kind == "Toggle" && c.Rect.x == x && c.Rect.height == 32f).OrderBy(c => c.Rect.y).Select(c => c.Text);
    }

    Main.DayState StateAfterStep() {
        EngineLoop.Step();
        return game.DayState;
    }

    static ContainerObject[] Boxes() {
        return UnityEngine.Object.FindObjectsOfType(typeof(ContainerObject)).Cast<ContainerObject>().ToArray();
    }

    static StackHolder Stack(Storage.Type type) {
        return Storage.FindStorageOfType(type).StackHolder[0];
    }

    static string Money(long amount) {
        return LocaMgr.Format("Text.Currency", amount);
    }

    /// <summary>The label after the given one: a finance row's amount.</summary>
    static string After(List<string> labels, string text) {
        int i = labels.IndexOf(text);
        Assert.True(i >= 0, text);
        return labels[i + 1];
    }

    // ---- rules' pieces ----

    /// <summary>The in-game scene without the menu: its task manager.</summary>
    static TaskManager GameScene() {
        StartInGame();
        return Find<TaskManager>();
    }

    /// <summary>A game config with the default pay and the given money scale at the default difficulty.</summary>
    static GameConfig Config(float moneyScale) {
        GameConfig config = new GameObject("GameConfig").AddComponent<GameConfig>();
        config.contractPayment = new GameConfig.ContractPayment();
        config.difficultySettings = new[] {
            new GameConfig.DifficultySettings(), new GameConfig.DifficultySettings { moneyScale = moneyScale }
        };
        return config;
    }

    /// <summary>An offer of n containers arriving on one day (in as many arrivals as given) and
    /// leaving together on another, priced on the given day.</summary>
    static Contract Offer(int n, uint arrivalDay, Storage.Type from, uint departureDay, Storage.Type to,
            float timer, bool precious, uint day, int arrivals = 1) {
        Container kind = new Container { name = "Dry20", paymentScale = 1f };
        List<ContainerInstance> all = new List<ContainerInstance>();
        Arrival[] arrival = new Arrival[arrivals];
        for (int a = 0; a < arrivals; a++) {
            arrival[a] = new Arrival(1, arrivalDay, from, timer);
            arrival[a].container = Enumerable.Range(all.Count, n).Select(i => new ContainerInstance(kind, 1, i, null)).ToArray();
            all.AddRange(arrival[a].container);
        }
        Departure departure = new Departure(1, departureDay, to, 0f) { container = all.ToArray() };
        Contract contract = new Contract(new Company { name = "Test" }, 1, arrival, new[] { departure }, precious);
        contract.EvaluatePayment(day);
        return contract;
    }

    static Contract Checked(StorageSchedule schedule, Contract contract) {
        contract.CheckConditions(schedule);
        return contract;
    }

    static List<Contract> Finished(int count) {
        return new List<Contract>(new Contract[count]);
    }
}
