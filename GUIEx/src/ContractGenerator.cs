/*
 * Builds random storage contracts from settings blended by difficulty. InitNewDay must run first:
 * it fills contractSettings, which the random GenerateContract path reads for every roll. A random
 * contract first splits a container count into arrivals on rising days, registering each as a
 * temporary schedule entry. It then draws departures from the arrived containers and clears the
 * temporary entries again. Either phase can yield null when no prefab or queue room is found; a
 * finished random contract gets a difficulty score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContractGenerator : AbstractContractGenerator {

    /// <summary>
    /// Snapshot of one arrival's day and containers; the list is copied, so removing containers for
    /// departures leaves the arrival's own array intact.
    /// </summary>
    class ContainerPool {
        public readonly uint day;
        public readonly List<Logic.ContainerInstance> container;

        public ContainerPool(uint day, IList<Logic.ContainerInstance> container) {
            this.day = day;
            this.container = new List<Logic.ContainerInstance>(container);
        }
    }


    /// <summary>
    /// Null until InitNewDay first runs, so random contract generation depends on that call.
    /// </summary>
    private Logic.ContractSettings  contractSettings;
    /// <summary>
    /// Rolled per contract in GenerateContract; existing queues can only be used when existing
    /// storages were rolled too.
    /// </summary>
    private bool                    useExistingStorages = false;
    private bool                    useExistingQueues   = false;



    #region Day Management

    public override int InitNewDay(float difficulty) {
        if (contractSettings == null) {
            contractSettings = new Logic.ContractSettings();
        }
        // Maps difficulty 0..1 onto the settings array and blends the two entries around it. With
        // three entries and difficulty 0.75: multi 1.5, index0 1, middle 0.5, halfway between
        // entries 1 and 2. At difficulty 1, multi 2 is clamped to index0 1 with middle 1, giving
        // entry 2 fully; clamping to Length-2 keeps index0 + 1 in range.
        float multi = difficulty * (settings.Length - 1);
        int index0 = Mathf.Clamp(Mathf.FloorToInt(multi), 0, settings.Length-2);
        float middle = Mathf.Clamp01(multi - index0);


        if(useDebugSettings) {
            contractSettings.Interpolate(debugSettings, debugSettings, 0f);
        }
        else {
            contractSettings.Interpolate(settings[index0], settings[index0 + 1], middle);
        }
                                    
        // Integer Random.Range excludes its maximum, so the +1 makes the result range
        // minContracts..maxContracts inclusive.
        return UnityEngine.Random.Range(contractSettings.minContracts, contractSettings.maxContracts + 1);
    }


    /// <summary>
    /// Unlike InitNewDay this clamps to Length-1, so difficulty 1 names the last entry; with three
    /// entries, 0.5 gives multi 1 and entry 1's name.
    /// </summary>
    public override string EvaluateDifficulty(float difficulty) {
        float multi = difficulty * (settings.Length - 1);
        int index0 = Mathf.Clamp(Mathf.FloorToInt(multi), 0, settings.Length - 1);
        return settings[index0].name;
    }
    #endregion




    #region Contract

    public override Logic.Contract GenerateContract(uint id, uint currentDay, Logic.StorageSchedule storageSchedule) {
        useExistingStorages = UnityEngine.Random.value <= contractSettings.useExistingStorages;
        if (useExistingStorages) {
            useExistingQueues = UnityEngine.Random.value <= contractSettings.useExistingQueues;
        }
        else {
            useExistingQueues = false;
        }
        Logic.Contract contract = CreateContract(id, currentDay, storageSchedule);
        if (contract == null) {
            return null;
        }
        EvaluateDifficulty(contract);
        return contract;
    }


    /// <summary>
    /// One arrival and one departure of numContainer containers, on days offset from currentDay;
    /// the departure reuses the arrival's container array, and payment is evaluated at once.
    /// </summary>
    public override Logic.Contract GenerateContract(uint id, uint currentDay, CustomContract customContract, Logic.StorageSchedule storageSchedule) {
        Logic.Company company = GetRandomCompany();
        float timer = 0;
        // arrival
        if (customContract.timedArrival) {
            timer = this.CalculateTimer(customContract.storageType, customContract.numContainer);
        }
        Logic.Arrival[] arrival = new Logic.Arrival[1];
        arrival[0] = new Logic.Arrival(id, (uint)(currentDay + customContract.arrivalAtDay), customContract.storageType, timer);

        int contractIndex = 0;
        Container container = storageSchedule.ChoosePrefab(true);
        arrival[0].container = this.CreateContainer(id, ref contractIndex, customContract.numContainer, container, company);
        // departure
        timer = 0;
        if (customContract.timedDeparture) {
            timer = this.CalculateTimer(customContract.storageType, customContract.numContainer);
        }
        Logic.Departure[] departure = new Logic.Departure[1];
        departure[0] = new Logic.Departure(id, (uint)(currentDay + customContract.departureAtDay), customContract.storageType, timer);
        departure[0].container = arrival[0].container;

        Logic.Contract contract = new Logic.Contract(company, id, arrival, departure, customContract.preciousCargo);
        contract.IsCustomContract = true;
        contract.EvaluatePayment(currentDay);
        return contract;
    }


    Logic.Contract CreateContract(uint id, uint day, Logic.StorageSchedule storageSchedule) {
        Logic.Company company = GetRandomCompany();

        // Integer Range excludes its maximum, so an offset of 3 puts the first arrival on
        // day+1..day+3.
        uint arrivalStart = day + 1 + (uint)UnityEngine.Random.Range(0, contractSettings.arrivalStartOffset);
        Logic.Arrival[] arrivals = this.CreateArrivals(id, arrivalStart, company, storageSchedule);
        if (arrivals == null) {
            // Temporary entries added by CreateArrivals are cleared on this failure path and after
            // departures on both outcomes.
            storageSchedule.ResetTemp();
            return null;
        }

        List<ContainerPool> containerPool = new List<ContainerPool>();
        for (int i=0; i<arrivals.Length; ++i) {
            containerPool.Add(new ContainerPool(arrivals[i].day, arrivals[i].container));
        }
        Logic.Departure[] departures = this.CreateDepartures(id, containerPool, storageSchedule);
        storageSchedule.ResetTemp();
        if (departures == null) {
            return null;
        }
        
        bool preciousCargo = UnityEngine.Random.value < contractSettings.preciousCargo;
        return new Logic.Contract(company, id, arrivals, departures, preciousCargo);
    }


    private Logic.Arrival[] CreateArrivals(uint taskId, uint arrivalStart, Logic.Company company, Logic.StorageSchedule storageSchedule) {
        // Container total in minContainer..maxContainer and arrival cap in 1..maxArrivals, both
        // inclusive.
        int totalCount = UnityEngine.Random.Range(contractSettings.minContainer, contractSettings.maxContainer + 1), numLeft = totalCount;
        int maxArrivals = 1 + UnityEngine.Random.Range(0, contractSettings.maxArrivals);
        uint arrivalsDay = arrivalStart;
        int contractIndex = 0;

        List<Logic.Arrival> arrivals = new List<Logic.Arrival>();
        while (numLeft > 0) {
            // Each pass draws 0..numLeft containers; the first arrival gets at least one, and once
            // maxArrivals-1 arrivals exist the next takes all that remain. Example: 5 containers,
            // cap 2, a first draw of 0 becomes 1 and the second arrival takes the other 4, unless
            // queue room trims either.
            int n = UnityEngine.Random.Range(0, numLeft + 1);
            if (n == 0 && arrivals.Count == 0) {
                n++;
            }
            if (arrivals.Count == maxArrivals - 1) {
                n = numLeft;
            }
            if (n > 0) {
                Container container = storageSchedule.ChoosePrefab(useExistingStorages);
                if (null == container) {
                    return null;
                }
                Storage.Type storageType = storageSchedule.GetStorageType(container, useExistingStorages);
                int numFree = storageSchedule.GetQueueSize(storageType, useExistingQueues);
                
                // Free queue slots can cut n to zero; then no arrival is made this pass and
                // numLeft stays the same.
                n = Mathf.Min(n, numFree);
                if (n > 0) {
                    float timer = 0;
                    if (UnityEngine.Random.value < this.contractSettings.timedDelivery) {
                        timer = this.CalculateTimer(storageType, n);
                    }
                    Logic.Arrival arrival = new Logic.Arrival(taskId, arrivalsDay, storageType, timer);
                    arrival.container = this.CreateContainer(taskId, ref contractIndex, n, container, company);
                    arrivals.Add(arrival);
                    storageSchedule.AddTemp(arrival);
                }
            }
            numLeft -= n;
            // Advances 1..arrivalInterval days; before the first arrival the day stays put unless
            // existing storages or queues are in use.
            if (arrivals.Count > 0  ||  useExistingQueues  ||  useExistingStorages) {
                arrivalsDay += (uint)(1 + UnityEngine.Random.Range(0, contractSettings.arrivalInterval));
            }
        }
        return arrivals.ToArray();
    }


    /// <summary>
    /// contractIndex is passed by ref so numbering continues across one contract's arrivals:
    /// batches of 2 and 3 get indices 0,1 and 2,3,4.
    /// </summary>
    private Logic.ContainerInstance[] CreateContainer(uint contractId, ref int contractIndex, int count, Container prefab, Logic.Company company) {
        Logic.ContainerInstance[] c = new Logic.ContainerInstance[count];
        for (int i = 0; i < count; ++i) {
            c[i] = new Logic.ContainerInstance(prefab, contractId, contractIndex++, company);
        }
        return c;
    }


    private Logic.Departure[] CreateDepartures(uint taskId, List<ContainerPool> containerPool, Logic.StorageSchedule storageSchedule) {
        List<Logic.Departure> departures = new List<Logic.Departure>();
        List<Logic.ContainerInstance> containersAvailable = new List<Logic.ContainerInstance>();

        // The first pool is the earliest arrival, since arrival days only grow; departures begin
        // minStorageDays..maxStorageDays after it. If containers remain at departureLimit, ten
        // times maxStorageDays later, the contract is dropped.
        int maxDepartures = 1 + UnityEngine.Random.Range(0, contractSettings.maxDepartures);
        uint departureDay = (uint)(containerPool[0].day + UnityEngine.Random.Range(this.contractSettings.minStorageDays, this.contractSettings.maxStorageDays + 1));
        uint departureLimit = (uint)(departureDay + 10 * this.contractSettings.maxStorageDays);
        while (containerPool.Count > 0) {
            // After the departure cap, all remaining containers are offered at once, and the day
            // moves to the latest arrival so none departs before arriving.
            if (departures.Count >= maxDepartures) {
                containersAvailable.Clear();
                for (int i = 0; i < containerPool.Count; ++i) {
                    containersAvailable.AddRange(containerPool[i].container);
                    departureDay = (uint)Mathf.Max(departureDay, containerPool[i].day);
                }
            } else {
                this.UpdateAvailableContainer(containerPool, departureDay, containersAvailable);
            }

            int count;
            // The last allowed departure takes everything available; earlier ones take a random
            // 0..all.
            if (departures.Count == maxDepartures - 1) {
                count = containersAvailable.Count;
            } else {
                count = UnityEngine.Random.Range(0, containersAvailable.Count + 1);
            }
            if (count > 0) {
                // Storage type and free departure slots for this day come from the first available
                // container's prefab.
                Storage.Type storageType = storageSchedule.GetStorageType(containersAvailable[0].Container, useExistingStorages);
                int numFree = storageSchedule.GetAvailableQueueSize(storageType, typeof(Logic.Departure), departureDay, useExistingQueues);

                count = Mathf.Min(count, numFree);

                if (count > 0) {
                    float timer = 0;
                    if (UnityEngine.Random.value < this.contractSettings.timedDelivery) {
                        timer = this.CalculateTimer(storageType, count);
                    }
                    Logic.Departure departure = new Logic.Departure(taskId, departureDay, storageType, timer);
                    departure.container = new Logic.ContainerInstance[count];
                    for (int i = 0; i < departure.container.Length; ++i) {
                        // Picks containers at random and removes them from the available list and
                        // every pool; dropping emptied pools is what ends the outer loop.
                        int index = UnityEngine.Random.Range(0, containersAvailable.Count);
                        departure.container[i] = containersAvailable[index];
                        containersAvailable.RemoveAt(index);
                        // remove unused containers from pool
                        for (int j = containerPool.Count - 1; j >= 0; --j) {
                            containerPool[j].container.Remove(departure.container[i]);
                            if (containerPool[j].container.Count == 0) {
                                containerPool.RemoveAt(j);
                            }
                        }
                    }
                    departures.Add(departure);
                }
            }
            // Moves on one day per pass while containers remain, even when nothing departed.
            if (containerPool.Count > 0) {
                if (++departureDay >= departureLimit) {
                    return null;
                }
            }
        }
        return departures.ToArray();
    }


    private float CalculateTimer(Storage.Type storageType, int numContainer) {
        return GameConfig.Instance.GetCountdownTime(storageType, numContainer);
    }


    /// <summary>
    /// Each term scales a contract figure between the first and last settings entries into 0..1.
    /// Weights are 0.5 for containers and 0.2 each for storage days, arrivals and departures,
    /// summing to 1.1, hence the final clamp. Example: minContainer 2, maxContainer 12 and 7
    /// containers give 0.5, contributing 0.25.
    /// </summary>
    private void EvaluateDifficulty(Logic.Contract contract) {
        Logic.ContractSettings settingsMin = settings[0];
        Logic.ContractSettings settingsMax = settings[settings.Length-1];
        float diff = 0;
        diff += 0.5f * Mathf.Clamp01((float)(contract.NumContainer         - settingsMin.minContainer) / (settingsMax.maxContainer         - settingsMin.minContainer));
        diff += 0.2f * Mathf.Clamp01((float)(contract.StorageDays          - settingsMin.minStorageDays) / (settingsMax.maxStorageDays        - settingsMin.minStorageDays));
        diff += 0.2f * Mathf.Clamp01((float)(contract.NumArrivals          - settingsMin.maxArrivals) / (settingsMax.maxArrivals          - settingsMin.maxArrivals));
        diff += 0.2f * Mathf.Clamp01((float)(contract.NumDepartures        - settingsMin.maxDepartures) / (settingsMax.maxDepartures        - settingsMin.maxDepartures));
        contract.Difficulty = Mathf.Clamp01(diff);
    }


    /// <summary>
    /// Clears the list, then adds containers from pools whose arrival day is on or before day; the
    /// caller reads the list and ignores the returned flag.
    /// </summary>
    private bool UpdateAvailableContainer(IList<ContainerPool> containerPool, uint day, List<Logic.ContainerInstance> container) {
        container.Clear();
        for (int i = 0; i < containerPool.Count; ++i) {
            if (containerPool[i].day > day) {
                // not ready for departure yet
                continue;
            }
            if (container.Count > 0 && containerPool[i].container.Count > 0  &&  container[0] != containerPool[i].container[0])
            {
                continue;
            }
            container.AddRange(containerPool[i].container);
        }
        return container.Count > 0;
    }
    #endregion
}
